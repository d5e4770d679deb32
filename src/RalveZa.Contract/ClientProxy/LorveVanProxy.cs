/*
 * Implements ILorveVan by mapping each member to the inherited Execute, with the method's nameof
 * name first and then its parameters in declared order. Getters return the value that Execute<T>
 * produces for their type, and setters and starters use the form that returns nothing.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class LorveVanProxy : Proxy<ILorveVan>, ILorveVan
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public LorveVanProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region ILorveVan

        public string[] RetrieveBetaFeaturesList()
        {
            return Execute<string[]>(nameof(RetrieveBetaFeaturesList));
        }

        public void SetGUIOnboardingComplete(bool value)
        {
            // The flag is sent under the setter's name, and the paired getter below makes a
            // separate call under its own name.
            Execute(nameof(SetGUIOnboardingComplete), value);
        }

        public bool GetGUIOnboardingComplete()
        {
            return Execute<bool>(nameof(GetGUIOnboardingComplete));
        }

        public void StartSSBTimer(string type, string id, int duration, bool overwrite)
        {
            // All four arguments reach Execute in this order: type, id, duration, overwrite.
            // Reordering the parameters changes which value lands in which position.
            Execute(nameof(StartSSBTimer), type, id, duration, overwrite);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion ILorveVan
    }
}
