/*
 * Lists three outcomes of setting an attribute: success, failure and reboot required.
 */
namespace RalveZa.Plugin.BiosAttributes.DataModel
{
    enum SetAttributeResult
    {
        Success = 0,
        Failure,
        RebootRequired
    }
}
