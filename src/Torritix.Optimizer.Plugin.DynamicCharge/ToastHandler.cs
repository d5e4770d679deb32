/*
 * Defines a two-value enum of toast actions: a yes and a no for charge mode.
 */
namespace RalveZa.Plugin.DynamicCharge
{
    public enum ToastAction
    {
        ChargeModeYes,
        ChargeModeNo
    }
}
