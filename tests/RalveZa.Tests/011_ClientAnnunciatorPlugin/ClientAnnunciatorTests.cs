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
            using (RequestContext.Create(new ClientInfo("ralveza", new Version(1, 0))))
            {
                return call(_Plugin);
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

        [Fact]
        public void RegisteredClientReceivesTheMessageSignedWithItsKey()
        {
            var client = new ClientDescriptor(Guid.NewGuid());
            var listener = new Listener();
            var host = new ServiceHost(listener);
            host.AddServiceEndpoint(typeof(IMessageListener), Configuration.Binding, Configuration.GetEndpointAddress(client.Data)).EndpointBehaviors.Add(new GlobalDataContractResolverBehavior());
            host.Open();
            try
            {
                PublicKey key = AsClient(plugin => plugin.RegisterClient(client)).PublicKey;

                Assert.Equal(SendMessageResult.Succeeded, _Annunciator.SendMessage(NewMessage()));

                var received = Assert.IsType<SettingsChangedMessage>(listener.Received);
                Assert.Equal(typeof(IToast), received.Source);
                Assert.True(IsSignedBy(received, key));
            }
            finally
            {
                AsClient(plugin => plugin.UnregisterClient(client));
                host.Close();
            }
        }

        [Fact]
        public void WithoutRegisteredClientsThereAreNoListeners()
        {
            Assert.False(_Annunciator.ListenersExist());
            Assert.Equal(SendMessageResult.NoListeners, _Annunciator.SendMessage(NewMessage()));
        }
    }
}
