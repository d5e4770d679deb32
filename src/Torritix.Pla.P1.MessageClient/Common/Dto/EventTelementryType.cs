namespace Torritix.Pla.P1.Common.Dto
{
    public enum EventTelementryType
    {
        HW,
        SW
    }
}
