namespace MibeNo
{
    public enum DynamicBandwidthServiceModeType
    {
        DynamicBandwidthServiceModeInvalid = -1,
        DynamicBandwidthServiceModeOff = 0,
        DynamicBandwidthServiceModeAuto = 1,
        DynamicBandwidthServiceModeExtreme = 2
    }
}
