/*
 * Defines three integer values for a routing manager type, zero marking invalid.
 */
namespace MibeNo
{
    public enum MultiInterfaceRoutingManagerType
    {
        MultiInterfaceRoutingManagerTypeInvalid = 0,
        MultiInterfaceRoutingManagerType1 = 1,
        MultiInterfaceRoutingManagerType2 = 2
    }
}
