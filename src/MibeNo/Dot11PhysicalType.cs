namespace MibeNo
{
    public enum Dot11PhysicalType
    {
        Dot11PhysicalType_Unknown = 0,
        Dot11PhysicalType_FHSS = 1,
        Dot11PhysicalType_DSSS = 2,
        Dot11PhysicalType_IRBaseband = 3,
        Dot11PhysicalType_OFDM = 4,
        Dot11PhysicalType_HRDSSS = 5,
        Dot11PhysicalType_ERP = 6,
        Dot11PhysicalType_HT = 7,
        Dot11PhysicalType_VHT = 8
    }
}
