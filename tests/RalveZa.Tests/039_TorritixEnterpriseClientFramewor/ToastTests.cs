using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using RalveZa.Client;
using RalveZa.CommandRouter;
using RalveZa.Contract;
using RalveZa.Contract.Toast;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using Xunit;

namespace RalveZa.Tests.Toast
{
    /// <summary>
    /// The Toast plugin as the service loads it from Plugins\, called through the command router as other plugins call it.
    /// </summary>
    [Collection(nameof(ServiceFixture))]
    public class ToastTests
    {
        private readonly IToast _Toast = MemoryPerformancePlugin.Instance.CommandRouter.Get<IToast>();
        private readonly List<string> _Launches = new List<string>();
        private readonly ServiceFixture _Fixture;

        public ToastTests(ServiceFixture fixture)
        {
            _Fixture = fixture;

            // The UI package check asks Windows for the console user's folders, which Mono does not have (empty system
            // folder, no names for SIDs): the app counts as ready. Launches are recorded instead of run.
            object plugin = fixture.Agent.FindPluginByType(typeof(IToast));
            FieldInfo checker = plugin.GetType().GetField("_UIPackageChecker", BindingFlags.NonPublic | BindingFlags.Instance);
            Type status = checker.FieldType.GetGenericArguments()[1];
            checker.SetValue(plugin, Expression.Lambda(checker.FieldType, Expression.Constant(Enum.Parse(status, "OkToLanuch")), Expression.Parameter(typeof(string))).Compile());
            plugin.GetType().GetField("_LaunchProcess", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugin, new Func<string, string, bool, int>((path, args, wait) =>
            {
                lock (_Launches)
                {
                    _Launches.Add(path + " " + args);
                }
                return 0;
            }));

            _Toast.EnableAll();
            _Toast.SetGlobalNotificationsEnabled(true);
            _Toast.RemoveAll();
        }

        private static ToastNotificationModel NewToast(string friendlyName, string contract)
        {
            return new ToastNotificationModel(Guid.NewGuid(), friendlyName, contract);
        }

        [Fact]
        public void AddedToastIsQueuedOnceAndTheAppIsLaunchedToFetchIt()
        {
            var toast = NewToast("BatteryChargeNotice", "IBattery");

            Assert.Equal(ToastAddRemoveResult.LaunchningUI, _Toast.Add(toast));
            Assert.Equal(ToastAddRemoveResult.Failed, _Toast.Add(toast));
            Assert.Equal(new[] { toast.Id }, _Toast.GetList().Select(item => item.Id).ToList());
            Assert.True(SpinWait.SpinUntil(() =>
            {
                lock (_Launches)
                {
                    return _Launches.Any(launch => launch.EndsWith(@"cmd.exe /c start ralveza.ui://toasthandler/notify/default"));
                }
            }, 25000));

            Assert.True(_Toast.RemoveByContractName("IBattery"));
            Assert.Empty(_Toast.GetList());
        }

        [Fact]
        public void DisabledFriendlyNamesAndContractsAreRefusedUntilEnableAll()
        {
            _Toast.Add(NewToast("DisplayNotice", "IDisplay"));

            Assert.True(_Toast.DisableByFriendlyName("DisplayNotice", "IDisplay"));
            Assert.True(_Toast.DisableByContractName("IBattery"));
            Assert.Empty(_Toast.GetList());
            Assert.Equal(ToastAddRemoveResult.Failed, _Toast.Add(NewToast("DisplayNotice", "IDisplay")));
            Assert.Equal(ToastAddRemoveResult.Failed, _Toast.Add(NewToast("BatteryChargeNotice", "IBattery")));
            Assert.Equal(new[] { "DisplayNotice" }, _Toast.GetAllDisabledFriendlyName());
            Assert.Equal(new[] { "IBattery" }, _Toast.GetAllDisabledContractName());

            Assert.True(_Toast.EnableAll());
            Assert.Empty(_Toast.GetAllDisabledFriendlyName());
            Assert.Empty(_Toast.GetAllDisabledContractName());
            Assert.Equal(ToastAddRemoveResult.LaunchningUI, _Toast.Add(NewToast("DisplayNotice", "IDisplay")));
        }

        [Fact]
        public void AClientGetsBothDisabledListsThroughTheNamedPipe()
        {
            string path = "CommandRouter.ToastTests" + Guid.NewGuid().ToString("N");
            var host = new CommandRouterHost(_Fixture.Agent, path);
            host.Open();
            try
            {
                var toast = new RalveZaClient(path, true).Create<IToast>(new ClientInfo("ralveza", new Version(1, 0)));
                toast.DisableByFriendlyName("DisplayNotice", "IDisplay");
                toast.DisableByFriendlyName("BatteryChargeNotice", "IBattery");
                toast.DisableByContractName("IBattery");
                toast.DisableByContractName("INetwork");

                Assert.Equal(new[] { "BatteryChargeNotice", "DisplayNotice" }, toast.GetAllDisabledFriendlyName().OrderBy(name => name));
                Assert.Equal(new[] { "IBattery", "INetwork" }, toast.GetAllDisabledContractName().OrderBy(name => name));
            }
            finally
            {
                _Toast.EnableAll();
                host.Close();
            }
        }

        [Fact]
        public void SuppressionChoiceOfTheUserDisablesTheFriendlyName()
        {
            var input = new ActionInfoUserInput { [GenericToastInputKey.SuppressionDropdown.ToString()] = GenericToastDropdownItemKey.DoNotDisplayThisMessage.ToString() };

            Assert.True(_Toast.ActionTriggered(new ActionInfo(Guid.NewGuid(), "BatteryChargeNotice", "IBattery", GenericToastAction.Suppression.ToString(), input)));

            Assert.Equal(new[] { "BatteryChargeNotice" }, _Toast.GetAllDisabledFriendlyName());
        }

        [Fact]
        public void GlobalNotificationOffRefusesAllButPrivacyToasts()
        {
            _Toast.SetGlobalNotificationsEnabled(false);

            Assert.False(_Toast.GetGlobalNotificationsEnabled());
            Assert.Equal(ToastAddRemoveResult.Failed, _Toast.Add(NewToast("BatteryChargeNotice", "IBattery")));
            Assert.Equal(ToastAddRemoveResult.LaunchningUI, _Toast.Add(NewToast("Privacy_MicLocked", "IPrivacy")));
        }

        [Fact]
        public void RestartNowOnARebootToastRequestsARestartThatIsOnlyRecorded()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shutdown.log");
            int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;

            _Toast.ActionTriggered(new ActionInfo(Guid.NewGuid(), RebootToastType.RalveZaGenericRebootToast.ToString(), "IUpdate", GenericToastAction.RestartNow.ToString(), new ActionInfoUserInput()));

            Assert.Contains("InitiateSystemShutdown machine=\"(local)\" restart", File.ReadAllLines(log).Skip(before).Single());
        }
    }
}
