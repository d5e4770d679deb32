using System.Collections.Generic;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// A discrete graphic card and the knobs its driver supports
    /// </summary>
    internal interface IDiscreteGraphic
    {
        GraphicType GetGraphicType();

        IEnumerable<IKnob> GetKnobSettings();
    }
}
