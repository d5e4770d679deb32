/*
 * Implements IPrivacy by forwarding its two support checks and the shared members to the inherited
 * Execute under their nameof names. The checks take no arguments and return the bool from
 * Execute<bool> directly. The constructor only passes its arguments to the Proxy<IPrivacy> base.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.Privacy;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class PrivacyProxy : Proxy<IPrivacy>, IPrivacy
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PrivacyProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IPrivacy

        public bool IsCameraOrMicrophonePrivacySupported()
        {
            return Execute<bool>(nameof(IsCameraOrMicrophonePrivacySupported));
        }

        public bool IsSafeScreenSupported()
        { 
            // This follows the same pattern as the camera check: a name-only call whose bool
            // result is returned unchanged.
            return Execute<bool>(nameof(IsSafeScreenSupported));
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion IPrivacy
    }
}
