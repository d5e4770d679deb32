using System;

namespace Torritix.Pla.P1.Common.Dto
{
    public class ApplicationProfile
    {
        public Guid DeviceApplicationId { get; set; }

        public string ApplicationKey { get; set; }

        public string ApplicationVersion { get; set; }
    }
}
