namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// Driver setting that a knob controls
    /// </summary>
    internal enum KnobType
    {
        VSync,
        PerfMode
    }
}
