using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.ServiceModel;
using RalveZa.Communication;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using Torritix.Enterprise.Client.Framework.Communication;
using Torritix.Obviria.FrameworkCore.Security;
using Torritix.Obviria.ServiceModel.Description;
using Xunit;

namespace RalveZa.Tests.ClientAnnunciator
{
    /// <summary>
    /// The ClientAnnunciator plugin as the service loads it: clients register as external callers (as through the command
    /// router), plugins send through their command router.
    /// </summary>
    [Collection(nameof(ServiceFixture))]
    public class ClientAnnunciatorTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class Listener : IMessageListener
        {
            public Message Received;

            public bool Dispatch(Message message)
            {
                Received = message;
                return true;
            }
        }

        private readonly IClientAnnunciator _Plugin;
        private readonly IClientAnnunciator _Annunciator = MemoryPerformancePlugin.Instance.CommandRouter.Get<IClientAnnunciator>();

        public ClientAnnunciatorTests(ServiceFixture fixture)
        {
            _Plugin = (IClientAnnunciator)fixture.Agent.FindPluginByType(typeof(IClientAnnunciator));
        }

        private static Message NewMessage()
        {
            return new SettingsChangedMessage(typeof(IToast), new List<ChangedSettings> { new ChangedSettings(new SettingsName("IToast.GlobalNotification"), true, false) });
        }

        private T AsClient<T>(Func<IClientAnnunciator, T> call)
        {
            return AsClient(_Plugin, call);
        }

        private static T AsClient<T>(IClientAnnunciator plugin, Func<IClientAnnunciator, T> call)
        {
            using (RequestContext.Create(new ClientInfo("ralveza", new Version(1, 0))))
            {
                return call(plugin);
            }
        }

        private static bool IsSignedBy(SignableMessage message, PublicKey key)
        {
            byte[] signature = message.Signature;
            typeof(SignableMessage).GetProperty(nameof(SignableMessage.Signature)).SetValue(message, null);
            var stream = new MemoryStream();
            new DataContractSerializer(message.GetType(), new DataContractSerializerSettings { DataContractResolver = new GlobalDataContractResolver() }).WriteObject(stream, message);

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = key.Modulus, Exponent = key.Exponent });
                return rsa.VerifyData(stream.ToArray(), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>The message that a client registered with the plugin (listening on its named pipe) receives while <paramref name="send" /> runs, checked to be signed with the client's key.</summary>
        internal static Message ReceiveSigned(IClientAnnunciator plugin, Action send)
        {
            var client = new ClientDescriptor(Guid.NewGuid());
            var listener = new Listener();
            var host = new ServiceHost(listener);
            host.AddServiceEndpoint(typeof(IMessageListener), Configuration.Binding, Configuration.GetEndpointAddress(client.Data)).EndpointBehaviors.Add(new GlobalDataContractResolverBehavior());
            host.Open();
            try
            {
                PublicKey key = AsClient(plugin, annunciator => annunciator.RegisterClient(client)).PublicKey;

                send();

                Assert.True(IsSignedBy(Assert.IsAssignableFrom<SignableMessage>(listener.Received), key));
                return listener.Received;
            }
            finally
            {
                AsClient(plugin, annunciator => annunciator.UnregisterClient(client));
                host.Close();
            }
        }

        [Fact]
        public void RegisteredClientReceivesTheMessageSignedWithItsKey()
        {
            var received = ReceiveSigned(_Plugin, () => Assert.Equal(SendMessageResult.Succeeded, _Annunciator.SendMessage(NewMessage())));

            Assert.Equal(typeof(IToast), Assert.IsType<SettingsChangedMessage>(received).Source);
        }

        [Fact]
        public void WithoutRegisteredClientsThereAreNoListeners()
        {
            Assert.False(_Annunciator.ListenersExist());
            Assert.Equal(SendMessageResult.NoListeners, _Annunciator.SendMessage(NewMessage()));
        }

        [Fact]
        public void ClientThatIsGoneCannotBeReached()
        {
            var client = new ClientDescriptor(Guid.NewGuid());
            AsClient(plugin => plugin.RegisterClient(client));
            try
            {
                Assert.Equal(SendMessageResult.FailedToCommunicateToClient, _Annunciator.SendMessage(NewMessage()));
            }
            finally
            {
                AsClient(plugin => plugin.UnregisterClient(client));
            }
        }
    }
}
