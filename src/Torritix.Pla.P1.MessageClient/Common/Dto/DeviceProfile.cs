namespace Torritix.Pla.P1.Common.Dto
{
    public class DeviceProfile
    {
        public string ServiceTag { get; set; }

        public string SerialNumber { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public OsProfile OsProfile { get; set; }
    }
}
