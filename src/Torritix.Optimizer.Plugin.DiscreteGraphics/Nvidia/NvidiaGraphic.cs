using System.Collections.Generic;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin.Nvidia
{
    /// <summary>
    /// NvidiaGraphic Class implement IDiscreteGraphic
    /// </summary>
    internal class NvidiaGraphic : IDiscreteGraphic
    {
        /// <summary>
        /// Adapter Index
        /// </summary>
        private readonly int _Index;

        /// <summary>
        /// INvidiaSdkWrapper instance
        /// </summary>
        private readonly INvidiaSdkWrapper _NvidiaSdkWrapper;

        /// <summary>
        /// NvidiaGraphic Knob
        /// </summary>
        private readonly List<IKnob> _Knobs = new List<IKnob>();

        /// <summary>
        /// NvidiaGraphic initialization
        /// </summary>
        /// <param name="index"></param>
        /// <param name="nvidiaSdkWrapper"></param>
        public NvidiaGraphic(int index, INvidiaSdkWrapper nvidiaSdkWrapper)
        {
            _Index = index;
            _NvidiaSdkWrapper = nvidiaSdkWrapper;
            // Without a wrapper no knobs are created, so GetKnobSettings yields an empty sequence.
            if (nvidiaSdkWrapper != null)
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
            return GraphicType.Nvidia;
        }

        /// <summary>
        /// Get knob settings
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IKnob> GetKnobSettings()
        {
            // Returns the list itself, not a copy: the VSync knob, then the PerfMode knob, or
            // nothing when the wrapper was null.
            return _Knobs;
        }

        /// <summary>
        /// Initialize Supported Knob
        /// </summary>
        private void InitializeSupportedKnob()
        {
            // The order here fixes the order in which ProxySettings registers this adapter's
            // settings. Both knobs share this adapter's index and wrapper.
            NvidiaKnob vSyncKnob = new NvidiaKnob(KnobType.VSync, _Index, _NvidiaSdkWrapper);
            _Knobs.Add(vSyncKnob);
            NvidiaKnob perfModeKnob = new NvidiaKnob(KnobType.PerfMode, _Index, _NvidiaSdkWrapper);
            _Knobs.Add(perfModeKnob);
        }
    }
}
