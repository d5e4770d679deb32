/*
 * Carries a client's name and version as a data contract; both are set through the constructor,
 * and afterwards only subclasses can change them.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract
{
    [DataContract(Name = "ClientInfo")]
    [Serializable]
    public class ClientInfo
    {
        [DataMember(Name = "Name")]
        public string Name { get; protected set; }

        [DataMember(Name = "Version")]
        public Version Version { get; protected set; }

        public ClientInfo(string name, Version version)
        {
            Name = name;
            Version = version;
        }
    }
}
