namespace Torritix.Pla.P1.Common.Dto
{
    public enum HardwareEventType
    {
        DdvAlert,
        DdvSummaryDaily
    }
}
