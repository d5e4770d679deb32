namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// The device profile as saved to the settings file.
    /// </summary>
    public class Profile
    {
        public DeviceProfile Device { get; set; }

        public string lastSavedDateTime { get; set; }
    }
}
