using System.Collections.Generic;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin.ATI
{
    /// <summary>
    /// AtiGraphic Class implement IDiscreteGraphic
    /// </summary>
    internal class AtiGraphic : IDiscreteGraphic
    {
        /// <summary>
        /// Adapter Index
        /// </summary>
        private readonly int _Index;

        /// <summary>
        /// IAtiSdkWrapper instance
        /// </summary>
        private readonly IAtiSdkWrapper _AtiSdkWrapper;

        /// <summary>
        /// AtiDiscreteGraphic Knob
        /// </summary>
        private readonly List<IKnob> _Knobs = new List<IKnob>();

        /// <summary>
        /// AtiGraphic initialization
        /// </summary>
        /// <param name="index"></param>
        /// <param name="atiSdkWrapper"></param>
        public AtiGraphic(int index, IAtiSdkWrapper atiSdkWrapper)
        {
            // Without a wrapper no knobs are created, so GetKnobSettings yields an empty sequence
            // for this adapter.
            _Index = index;
            _AtiSdkWrapper = atiSdkWrapper;
            if (atiSdkWrapper != null)
            {
                InitializeSupportedKnob();
            }
        }

        /// <summary>
        /// Get graphic type
        /// </summary>
        /// <returns></returns>
        public GraphicType GetGraphicType()
        {
            return GraphicType.Ati;
        }

        /// <summary>
        /// Get knob settings
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IKnob> GetKnobSettings()
        {
            // Returns the list itself, not a copy. It holds exactly one VSync knob, or nothing
            // when the wrapper was null.
            return _Knobs;
        }

        /// <summary>
        /// Initialize Supported Knob
        /// </summary>
        private void InitializeSupportedKnob()
        {
            // ATI adapters only offer VSync, which is why AtiKnob treats PerfMode as unexpected.
            AtiKnob vSyncKnob = new AtiKnob(KnobType.VSync, _Index, _AtiSdkWrapper);
            _Knobs.Add(vSyncKnob);
        }
    }
}
