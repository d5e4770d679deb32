namespace Torritix.Pla.P1.Common.Dto
{
    public enum SoftwareEventType
    {
        HB,
        OTP
    }
}
