namespace MibeNo
{
    public enum GroupBoostState
    {
        eGroupBoostStateInvalid = -1,
        eGroupBoostStateManualOff = 0,
        eGroupBoostStateManualOn = 1,
        eGroupBoostStateAutoOff = 16,
        eGroupBoostStateAutoOn = 17
    }
}
