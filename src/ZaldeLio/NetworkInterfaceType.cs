/*
 * Splits a packed interface code into a type part and a device part and answers questions about
 * them. The type part is tested as bit flags and the device part by equality.
 */
namespace ZaldeLio
{
    internal class NetworkInterfaceType : INetworkInterfaceType
    {
        public MibeNo.NetworkInterfaceType_Type InterfaceType { get; private set; }
        public MibeNo.NetworkInterfaceType_Device InterfaceDevice { get; private set; }
        #region Constructors/Destructor
        internal NetworkInterfaceType(int iNetworkInterfaceType)
        {
            // Everything above the low byte becomes the type and the low byte becomes the device:
            // 0x0203 gives type 0x02 and device 0x03.
            InterfaceType = (MibeNo.NetworkInterfaceType_Type)((iNetworkInterfaceType & ~0xFF) >> 8);
            InterfaceDevice = (MibeNo.NetworkInterfaceType_Device)(iNetworkInterfaceType & ((0xFF << 0) | 0));
        }
        internal NetworkInterfaceType(MibeNo.NetworkInterfaceType_Type interfaceType, MibeNo.NetworkInterfaceType_Device interfaceDevice)
        {
            InterfaceType = interfaceType;
            InterfaceDevice = interfaceDevice;
        }
        internal NetworkInterfaceType()
        {
            InterfaceType = default(MibeNo.NetworkInterfaceType_Type);
            InterfaceDevice = default(MibeNo.NetworkInterfaceType_Device);
        }
        #endregion Constructors/Destructor
        public bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            // True when any bit is shared, so a combination of several types matches an interface
            // of any one of them.
            return (InterfaceType & networkInterfaceType_Type) != 0;
        }
        public bool IsDevice(MibeNo.NetworkInterfaceType_Device networkInterfaceType_Device)
        {
            return InterfaceDevice == networkInterfaceType_Device;
        }
        public virtual string Dump()
        {
            return string.Format("type:{0,40:S}\t\tdevice:{1,40:S}", InterfaceType.ToString(), InterfaceDevice.ToString());
        }
    }
}
