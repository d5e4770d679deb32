/*
 * Forwards IUpdate calls to the command router under "IUpdate". Starting an install and checking
 * availability return the router's boxed bool, and the deferral flag is sent with its reply
 * ignored.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.Toast;
using RalveZa.Contract.Update;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class UpdateProxy : Proxy<IUpdate>, IUpdate
    {
        public UpdateProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public bool StartDownloadAndInstallUpdate()
        {
            // A null reply from the router cannot unbox to bool and throws NullReferenceException.
            return Execute<bool>(nameof(StartDownloadAndInstallUpdate));
        }

        public bool IsUpdateAvailable()
        {
            return Execute<bool>(nameof(IsUpdateAvailable));
        }

        public void SetDeferredInstallation(bool value)
        {
            // value is boxed as the only array entry.
            Execute(nameof(SetDeferredInstallation), value);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}
