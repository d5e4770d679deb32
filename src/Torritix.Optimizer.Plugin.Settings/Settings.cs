/*
 * Lets clients reach an agent's aggregated settings through the ExpressionNode form of the
 * settings descriptor, passing each call on to an AggregatedSettings that the constructor builds
 * and that is used through the Predicate form. SetValue, GetValue, GetItem and the unfiltered
 * GetItemList overloads only cast and pass the call through. SetMetadata demands administrator
 * permission before an external request sets IsLocked, unless the request comes from the network
 * service account through the WMI client. The filtered GetItemList turns a serialized expression
 * tree into a compiled predicate and limits the types it may name through MetadataFilterContext.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Serialize.Linq;
using Serialize.Linq.Nodes;
using Torritix.Obviria.FrameworkCore;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Communication;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Settings;


namespace RalveZa.SettingsPlugin
{
    [PluginInfo(Name = "Settings", Version = "1.0", Id = "229A1BEA-EA53-4E74-A513-D5D00FDB4C0C", Description = "Settings plugin controlling external client requests to all plugin settings.")]
    public sealed class Settings : Plugin<Settings>, ISettings
    {
        /// <summary>
        /// Created once per plugin instance, and every interface member reaches it through a cast
        /// to the Predicate-based descriptor interface.
        /// </summary>
        private readonly IAggregatedSettings _Settings;


        public Settings(IAgent agent) : base(agent)
        {
            _Settings = new AggregatedSettings(agent);
        }

        Result ISettingsDescriptor<SettingsItem, ExpressionNode>.SetValue(SettingsName name, object value)
        {
            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).SetValue(name, value);
        }

        Result ISettingsDescriptor<SettingsItem, ExpressionNode>.SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            ExternalRequestContext context;

            // Only external requests that give IsLocked a value are checked, so internal calls and
            // metadata whose IsLocked is null skip the permission demand.
            if (RequestContext.IsExternal(out context) && metadata.IsLocked.HasValue)
            {
                // We cannot allow any non-administrator to lock/unlock anything.
                if (!context.ClientSid.Equals(WellKnownSidType.NetworkServiceSid.ToIdentifier()) ||
                    context.ClientInfo.Name != ClientType.WMI.ToDescription())
                {
                    ClientPermission.Demand(ClientPermissionLevel.Administrator);
                }
            }

            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).SetMetadata(name, metadata);
        }

        object ISettingsDescriptor<SettingsItem, ExpressionNode>.GetValue(SettingsName name)
        {
            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).GetValue(name);
        }
        
        SettingsItem ISettingsDescriptor<SettingsItem, ExpressionNode>.GetItem(SettingsName name)
        {
            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).GetItem(name);
        }

        IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, ExpressionNode>.GetItemList()
        {
            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).GetItemList();
        }

        IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, ExpressionNode>.GetItemList(string pattern)
        {
            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).GetItemList(pattern);
        }

        IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, ExpressionNode>.GetItemList(string pattern, ExpressionNode metadataFilter)
        {
            // A null filter gives a null predicate, which is passed on unchanged; otherwise the
            // tree is rebuilt through MetadataFilterContext, which throws NotSupportedException
            // for an unlisted type before Compile runs.
            Predicate<SettingsBaseItemMetadata> metadataPredicate = metadataFilter?.ToExpression<Predicate<SettingsBaseItemMetadata>>(new MetadataFilterContext()).Compile();

            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) _Settings).GetItemList(pattern, metadataPredicate);
        }

        /// <summary>
        ///     Rebuilds a client's metadata filter from the metadata, its values and the predicate alone, so that the
        ///     filter calls no other code in the service.
        /// </summary>
        private sealed class MetadataFilterContext : ExpressionContext
        {
            /// <summary>
            /// Holds the delegate type, the metadata type, the Optional wrappers of string, string
            /// array and bool, and the plain types, with int the only one here that has no Optional
            /// form.
            /// </summary>
            private static readonly Type[] _AllowedTypes =
            {
                typeof(Predicate<SettingsBaseItemMetadata>), typeof(SettingsBaseItemMetadata), typeof(Optional<string>),
                typeof(Optional<string[]>), typeof(Optional<bool>), typeof(string), typeof(string[]), typeof(bool), typeof(int)
            };

            public override Type ResolveType(string typeName)
            {
                Type type = base.ResolveType(typeName);

                // Array.IndexOf matches exact types by equality, so a type missing from the list,
                // even one derived from a listed type, gives -1 and is rejected.
                if (Array.IndexOf(_AllowedTypes, type) < 0)
                {
                    throw new NotSupportedException($"A metadata filter cannot use {type}");
                }

                return type;
            }
        }
    }
}
