/*
 * Describes a caller on the external channel, identified by a SID read from the SecurityID header
 * of the WCF message being served. From that SID it derives the SID string and a permission level,
 * and each is computed on first access and then cached for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using Torritix.Obviria.FrameworkCore.ObjectExtension;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    public sealed class ExternalRequestContext : IRequestContext
    {
        public const string HEADER_NAME = "SecurityID";
        public const string HEADER_NAMESPACE = "http://global.schema.org/validatednamedpipechannel";

        private ClientPermissionLevel? _PermissionLevel;
        private string _ClientSid;

        public RalveZa.Contract.ClientInfo ClientInfo { get; }

        public ClientPermissionLevel PermissionLevel
        {
            get
            {
                // This runs once per instance, and the highest level among the caller's built-in
                // roles wins. An empty role list yields Guest through FirstOrDefault. When
                // IdentityGetBuiltInRoles returns null, which it does on any failure, the level
                // falls back to WmiGetBuiltInRoles on the same SID.
                if (_PermissionLevel == null)
                {
                    _PermissionLevel = ((IdentityGetBuiltInRoles() ??
                        GetSecurityIdentifier().WmiGetBuiltInRoles(false))
                        .Select(ClientPermissionLevelMap.Translate)
                        .OrderByDescending(item => item)
                        .FirstOrDefault());
                }

                return (_PermissionLevel ?? default(ClientPermissionLevel));
            }
        }


        public string ClientSid
        {
            get
            {
                if (String.IsNullOrEmpty(_ClientSid))
                {
                    _ClientSid = GetSecurityIdentifier().Value;
                }

                return _ClientSid;
            }
        }

        /// <summary>
        /// Resolves the SID to an account, opens its Windows identity and keeps only the group SIDs
        /// in the built-in domain. A null Groups collection gives an empty list rather than null,
        /// so in that case no fallback happens.
        /// </summary>
        public List<WindowsBuiltInRole> IdentityGetBuiltInRoles()
        {
            try
            {
                var identity = new WindowsIdentity(((NTAccount)GetSecurityIdentifier().Translate(typeof(NTAccount))).GetUserPrincipalName());
                var builtInRoles = new List<WindowsBuiltInRole>();

                identity.Groups?
                    .Select(s => s.Translate(typeof(SecurityIdentifier)).Value)
                    .ToList()
                    .ForEach(sid =>
                    {
                        WindowsBuiltInRole? builtInRole = Translate(sid);
                        if (builtInRole != null)
                        {
                            builtInRoles.Add((WindowsBuiltInRole)builtInRole);
                        }
                    });

                return builtInRoles;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal ExternalRequestContext(RalveZa.Contract.ClientInfo clientInfo)
        {
            ClientInfo = clientInfo;
        }

        /// <summary>
        /// Needs an active WCF operation whose request carries the SecurityID header in
        /// HEADER_NAMESPACE. Each call reads and parses the header again.
        /// </summary>
        private SecurityIdentifier GetSecurityIdentifier()
        {
            var headers = OperationContext.Current.RequestContext.RequestMessage.Headers;
            Int32 index = headers.FindHeader(HEADER_NAME, HEADER_NAMESPACE);

            return new SecurityIdentifier(headers.GetReaderAtHeader(index).ReadString());
        }
        /// <summary>
        /// Maps a group SID such as S-1-5-32-544 to WindowsBuiltInRole value 544 (Administrator). A
        /// SID without the S-1-5-32- prefix, with a non-numeric tail or with an undefined role
        /// value gives null.
        /// </summary>
        private static WindowsBuiltInRole? Translate(string groupSid)
        {
            const String groupSidBase = "S-1-5-32-";

            if (groupSid != null && groupSid.StartsWith(groupSidBase) &&
                Int32.TryParse(groupSid.Substring(groupSidBase.Length), out int sidValue) &&
                Enum.IsDefined(typeof(WindowsBuiltInRole), sidValue))
            {
                return (WindowsBuiltInRole)sidValue;
            }
            return null;
        }
    }
}
