/*
 * Tracks subscribed clients as a map from each ClientDescriptor to its own RSA provider, with
 * every access made under a lock on the map itself. RegisterClient adds a descriptor once and
 * returns a ConnectionContext built from the new provider's ExportPublicKey result.
 * UnregisterClient disposes that provider and drops the entry, and ListenersExist reports whether
 * any entry remains. Each entry point runs a ClientPermission demand before touching the map:
 * external for register and unregister, internal for the existence check.
 */
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.ObjectExtension;
using Torritix.Obviria.Logger;
using Torritix.Obviria.ServiceModel.Description;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Communication;
using RalveZa.Communication;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace RalveZa.ClientAnnunciatorPlugin
{
    [PluginInfo(Name = "ClientAnnunciator", Version = "1.0", Id = "6FF5E014-F7DE-4B5E-9786-2B01F5BF419A", Description = "ClientAnnunciator plugin relays notifications to the subscribed clients.")]
    public sealed partial class ClientAnnunciator : Plugin<ClientAnnunciator>, IClientAnnunciator
    {
        #region Private Fields

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ClientAnnunciatorPlugin.ClientAnnunciator));

        /// <summary>
        /// Entries are matched by ClientDescriptor equality, and an entry's provider is disposed
        /// only through UnregisterClient.
        /// </summary>
        private readonly Dictionary<ClientDescriptor, RSACryptoServiceProvider> _ClientDescriptorMap;

        #endregion Private Fields

        #region Public Methods

        public ClientAnnunciator(IAgent agent) : base(agent)
        {
            _ClientDescriptorMap = new Dictionary<ClientDescriptor, RSACryptoServiceProvider>();
        }

        ConnectionContext IClientAnnunciator.RegisterClient(ClientDescriptor descriptor)
        {
            ClientPermission.DemandExternal();

            // The lookup and the add share one lock, so two concurrent registrations of the same
            // descriptor cannot both reach Add, where the second would throw on the duplicate key.
            lock (_ClientDescriptorMap)
            {
                if (!_ClientDescriptorMap.TryGetValue(descriptor, out RSACryptoServiceProvider rsaCryptoServiceProvider))
                {
                    _ClientDescriptorMap.Add(descriptor, rsaCryptoServiceProvider = new RSACryptoServiceProvider());
                    _Logger.Info($"{descriptor} client descriptor is added");
                    return new ConnectionContext(rsaCryptoServiceProvider.ExportPublicKey());
                }
            }

            // A descriptor that is already present yields null rather than a second context, so
            // null signals that the client was already registered.
            return null;
        }

        bool IClientAnnunciator.UnregisterClient(ClientDescriptor descriptor)
        {
            ClientPermission.DemandExternal();

            lock (_ClientDescriptorMap)
            {
                if (_ClientDescriptorMap.TryGetValue(descriptor, out RSACryptoServiceProvider rsaCryptoServiceProvider))
                {
                    // The provider is disposed before removal while the lock is still held, and an
                    // unknown descriptor returns false with no side effects.
                    rsaCryptoServiceProvider.Dispose();

                    if (_ClientDescriptorMap.Remove(descriptor))
                    {
                        _Logger.Info($"{descriptor} client descriptor is removed");
                        return true;
                    }
                }
            }

            return false;
        }

        bool IClientAnnunciator.ListenersExist()
        {
            ClientPermission.DemandInternal();

            lock (_ClientDescriptorMap)
            {
                return (_ClientDescriptorMap.Count > 0);
            }
        }

        #endregion Public Methods
    }
}
