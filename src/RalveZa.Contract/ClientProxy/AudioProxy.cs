/*
 * Implements IAudio through the Proxy<IAudio> base. Each member forwards its own name, taken with
 * nameof, and any argument to the inherited Execute, then returns whatever Execute<T> produces for
 * the declared type.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.Audio;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class AudioProxy : Proxy<IAudio>, IAudio
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AudioProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IAudio

        // <inheritdoc/>
        public string[] GetAudioSupportedFeaturesList()
        {
            // Using string[] as the type argument means the features come back as an array, not a
            // list.
            return Execute<string[]>(nameof(GetAudioSupportedFeaturesList));
        }
        
        // <inheritdoc/>
        public bool IsAudioDriverCurrent()
        {
            return Execute<bool>(nameof(IsAudioDriverCurrent));
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
        #endregion IAudio
    }
}
