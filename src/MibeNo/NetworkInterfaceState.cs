/*
 * Two-valued connection state: disconnected is 0 and connected is 1.
 */
namespace MibeNo {
    public enum NetworkInterfaceState {
        NETWORKINTERFACESTATE_DISCONNECTED = 0,
        NETWORKINTERFACESTATE_CONNECTED = 1,
    }
}
