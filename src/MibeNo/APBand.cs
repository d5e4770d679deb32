namespace MibeNo
{
    public enum APBand
    {
        APBand_Unknown = 0,
        APBand_24GHz = 1,
        APBand_36GHz = 2,
        APBand_49GHz = 3,
        APBand_5GHz = 4,
        APBand_59GHz = 5,
        APBand_60GHz = 6,
        APBand_900GHz = 7
    }
}
