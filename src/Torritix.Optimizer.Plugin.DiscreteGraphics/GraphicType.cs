namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// Vendor of a discrete graphic card
    /// </summary>
    internal enum GraphicType
    {
        Ati,
        Nvidia
    }
}
