/*
 * Complementary bit masks: DEVICE keeps an int's low eight bits, TYPE keeps the rest.
 */
namespace MibeNo {
    public enum NetworkInterfaceType_Mask : int {
					NETWORKINTERFACETYPE_MASK_TYPE = -256,
					NETWORKINTERFACETYPE_MASK_DEVICE = 255,
				}
}
