using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using RalveZa.Client;
using RalveZa.Communication;
using RalveZa.Contract;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Settings;
using Serialize.Linq.Extensions;
using Serialize.Linq.Nodes;
using Torritix.Obviria.ServiceModel.Description;
using Xunit;

namespace RalveZa.Tests.Proxy
{
    public class RalveZaClientTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        sealed class TestRouter : ICommandRouter
        {
            public static readonly SettingsBaseItemMetadata[] Metadata =
            {
                new SettingsBaseItemMetadata("Battery", isLocked: true),
                new SettingsBaseItemMetadata("Bluetooth", isLocked: false),
                new SettingsBaseItemMetadata("Camera", isLocked: true),
                new SettingsBaseItemMetadata("Brightness")
            };

            public List<object> Call = new List<object>();

            public object Execute(ClientInfo clientInfo, string contractName, string methodName, params object[] args)
            {
                var headers = OperationContext.Current.RequestContext.RequestMessage.Headers;
                string sid = headers.GetHeader<string>("SecurityID", "http://global.schema.org/validatednamedpipechannel");
                Call = new List<object> { clientInfo.Name, contractName, methodName, new SecurityIdentifier(sid) };
                Call.AddRange(args);
                if (methodName == nameof(ISettings.GetValue))
                {
                    throw new InvalidOperationException("No such setting");
                }

                if (methodName == nameof(ILorveVan.RetrieveBetaFeaturesList))
                {
                    return new[] { "IPrivacy.Camera" };
                }

                if (methodName != nameof(ISettings.GetItemList))
                {
                    return new SuccessChangeResult(ValueSetState.Applied);
                }

                var filter = ((ExpressionNode)args[1]).ToExpression<Predicate<SettingsBaseItemMetadata>>().Compile();
                return Metadata.Where(item => filter(item)).Select(item => new SettingsItem(SettingsOwner.Plugin,
                    new DisplayableValue<SettingsName>(new SettingsName("ITest." + item.Description.Value)), new DisplayableValue<object>(1),
                    new SettingsItemMetadata(new DisplayableValue<string>(item.Description.Value), null, false, false, item.IsLocked.Value))).ToList();
            }
        }

        static string _Path;

        static T WithHost<T>(Func<ISettings, TestRouter, T> test, Binding binding = null)
        {
            string path = _Path = "CommandRouterTest" + Guid.NewGuid().ToString("N");
            var router = new TestRouter();
            var host = new ServiceHost(router);
            var endpoint = host.AddServiceEndpoint(typeof(ICommandRouter), binding ?? Configuration.Binding, new UriBuilder(Configuration.Binding.Scheme, "localhost") { Path = path }.Uri);
            endpoint.EndpointBehaviors.Add(new GlobalDataContractResolverBehavior());
            endpoint.EndpointBehaviors.Add(new GlobalErrorHandlerBehavior());
            endpoint.EndpointBehaviors.Add(new DevelopmentBehavior(false, new DevelopmentMode(true)));
            host.Open();
            try
            {
                return test(new RalveZaClient(path, true).Create<ISettings>(new ClientInfo("test.Client", new Version(2, 0))), router);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ProxyCallCrossesTheNamedPipeWithContractMethodArgumentsAndCallerSid()
        {
            WithHost((settings, router) =>
            {
                var result = settings.SetMetadata(new SettingsName("IBattery.ChargeMode"), new SettingsBaseItemMetadata(isLocked: true));

                Assert.Equal(ValueSetState.Applied, Assert.IsType<SuccessChangeResult>(result).State);
                Assert.Equal(new object[] { "test.Client", "ISettings", "SetMetadata" }, router.Call.Take(3));
                Assert.IsType<SecurityIdentifier>(router.Call[3]);
                Assert.Equal("IBattery.ChargeMode", router.Call[4].ToString());
                var metadata = Assert.IsType<SettingsBaseItemMetadata>(router.Call[5]);
                Assert.True(metadata.IsLocked.IsValid && metadata.IsLocked.Value);
                Assert.False(metadata.Description.IsValid);
                return 0;
            });
        }

        [Fact]
        public void AnArrayResultComesBackAsAnArray()
        {
            var features = WithHost((settings, router) => new RalveZaClient(_Path, true).Create<ILorveVan>(new ClientInfo("test.Client", new Version(2, 0))).RetrieveBetaFeaturesList());

            Assert.Equal(new[] { "IPrivacy.Camera" }, features);
        }

        [Fact]
        public void TheServiceStillAnswersAfterIdlingPastItsReceiveTimeout()
        {
            var binding = Configuration.Binding;
            binding.ReceiveTimeout = TimeSpan.FromSeconds(1);

            var result = WithHost((settings, router) =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(3));
                var call = Task.Run(() => settings.SetMetadata(new SettingsName("IBattery.ChargeMode"), new SettingsBaseItemMetadata(isLocked: true)));
                Assert.True(call.Wait(TimeSpan.FromSeconds(30)), "No answer after the idle while");
                return call.Result;
            }, binding);

            Assert.Equal(ValueSetState.Applied, Assert.IsType<SuccessChangeResult>(result).State);
        }

        [Fact]
        public void InDevelopmentModeTheFaultCarriesTheServiceException()
        {
            var fault = WithHost((settings, router) => Assert.Throws<FaultException<ExceptionDetail>>(() => settings.GetValue(new SettingsName("ITest.Missing"))));

            Assert.Equal("No such setting", fault.Detail.Message);
        }

        [Fact]
        public void ExpressionFilterSelectsTheSameItemsAfterTheRoundTrip()
        {
            string prefix = "B";
            Expression<Predicate<SettingsBaseItemMetadata>> filter = item => item.IsLocked.IsValid && !item.IsLocked.Value && item.Description.Value.StartsWith(prefix) || item.Description.Value.Length == 6;

            var names = WithHost((settings, router) => settings.GetItemList("*", filter.ToExpressionNode()).Select(item => item.Metadata.Description.Invariant).ToList());

            Assert.Equal(TestRouter.Metadata.Where(item => filter.Compile()(item)).Select(item => item.Description.Value), names);
            Assert.Equal(new[] { "Bluetooth", "Camera" }, names);
        }
    }
}
