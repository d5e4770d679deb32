namespace Torritix.Pla.P1.Common.Dto
{
    public class OsProfile
    {
        public string OsVersion { get; set; }

        public string OSSKU { get; set; }

        public string OsLanguage { get; set; }

        public string GeoId { get; set; }

        public string OobeDate { get; set; }
    }
}
