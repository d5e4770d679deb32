using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Xml.Linq;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Common;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.DynamicCharge;
using RalveZa.Tests.Battery;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Obviria.Scheduler;
using Xunit;

namespace RalveZa.Tests.DynamicCharge
{
    public class DynamicChargeTests
    {
        private sealed class ModelRun : ILogonUser
        {
            public int ExitCode { get; set; }

            public int LaunchProcess(string appPath, string args, bool waitForExit)
            {
                return ExitCode;
            }
        }

        private static readonly ContractFake<IDynamicChargeController> _Controller = new ContractFake<IDynamicChargeController>(call =>
            ((MethodInfo)call.MethodBase).ReturnType == typeof(bool) ? (object)true : new SuccessResult());

        private static readonly ContractFake<ISettings> _Settings = new ContractFake<ISettings>(Answer);

        private static readonly ContractFake<IBattery> _Battery = new ContractFake<IBattery>(call => PluginStateInfo.Active);

        // One plugin a process (Plugin<T>.Instance); its command router answers with the fakes above.
        private static readonly Lazy<RalveZa.Plugin.DynamicCharge.DynamicCharge> _Plugin = new Lazy<RalveZa.Plugin.DynamicCharge.DynamicCharge>(() =>
        {
            var plugin = new RalveZa.Plugin.DynamicCharge.DynamicCharge(null, _Controller.Object);
            var router = new ContractFake<IPluginCommandRouter>(call => ((MethodInfo)call.MethodBase).ReturnType == typeof(ISettings) ? _Settings.Object
                : ((MethodInfo)call.MethodBase).ReturnType == typeof(IBattery) ? (object)_Battery.Object : null);
            typeof(Plugin<RalveZa.Plugin.DynamicCharge.DynamicCharge>).GetProperty("CommandRouter").SetValue(plugin, router.Object);
            return plugin;
        });

        private static object Answer(IMethodCallMessage call)
        {
            switch (call.MethodName == "GetValue" ? call.Args[0].ToString() : call.MethodName)
            {
                case "IBattery.BMUDataTableDiffs":
                    return Enumerable.Repeat(string.Join(",", Enumerable.Repeat("1", 56)), 8).ToArray();
                case "IBattery.Batman3Version":
                    return "2";
                case "IBattery.ChargeMode":
                    return ChargingModes.StandardCharge;
                default:
                    return SettingsChangeResult.Success(ValueSetState.Pending);
            }
        }

        [Fact]
        public void TheModelsClassIsTheChargeModeSetAndAnyOtherExitCodeFails()
        {
            _ = _Plugin.Value;
            var run = new ModelRun();
            var controller = new DynamicChargeController { _LogonUser = run };
            var modes = new[] { ChargingModes.ExpressCharge, ChargingModes.PredominatelyAcUse, ChargingModes.StandardCharge };

            for (int exitCode = 0; exitCode < 3; exitCode++)
            {
                PersistentSettings.lastChargingModeSet = ChargingModes.UnknownMode;
                run.ExitCode = exitCode;
                _Settings.Calls.Clear();

                Assert.True(controller.Start().IsSucceeded());
                Assert.Equal(modes[exitCode], _Settings.Calls.Single(c => c.MethodName == "SetValue").Args[1]);
                Assert.Equal(modes[exitCode], (ChargingModes)PersistentSettings.lastChargingModeSet);
            }

            run.ExitCode = 3;
            _Settings.Calls.Clear();
            Assert.Equal(FailCode.DynamicChargeDnnExecutionError, ((FailResult)controller.Start()).Code);
            Assert.DoesNotContain(_Settings.Calls, c => c.MethodName == "SetValue");
        }

        [Fact]
        public void AYesSetsTheDetectedModeAndTheSecondAnswerTurnsThePluginOff()
        {
            IContract plugin = _Plugin.Value;
            PersistentSettings.UserNotificationCount = 0;
            PersistentSettings.lastChargingModeDetected = ChargingModes.PredominatelyAcUse;
            Settings.State.Value = true;
            _Controller.Calls.Clear();

            plugin.OnUserAction(new ActionInfo(Guid.NewGuid(), "DynamicChargeModeChangeRequest", "IDynamicCharge", "ChargeModeYes", null));
            Assert.Equal(ChargingModes.PredominatelyAcUse, _Controller.Calls.Single().Args[0]);
            Assert.True(Settings.State.Value);

            plugin.OnUserAction(new ActionInfo(Guid.NewGuid(), "DynamicChargeModeChangeRequest", "IDynamicCharge", "ChargeModeNo", null));
            Assert.False(Settings.State.Value);
            Assert.Equal(nameof(IDynamicChargeController.Stop), _Controller.Calls.Last().MethodName);
        }

        [Fact]
        public void AfterItsRunTheWeeklyEventFallsDueSevenDaysLaterNotTheNextNight()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            var plugin = _Plugin.Value;
            Settings.State.Value = true;
            typeof(RalveZa.Plugin.DynamicCharge.DynamicCharge).GetField("_HasActiveUserConsole", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (Func<bool>)(() => true));
            typeof(Plugin<RalveZa.Plugin.DynamicCharge.DynamicCharge>).GetProperty("Scheduler").SetValue(plugin,
                new PluginScheduler<RalveZa.Plugin.DynamicCharge.DynamicCharge>(Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path), true));
            try
            {
                // the weekly run registers the next one; then the service is stopped for 8 days
                Assert.True((bool)typeof(RalveZa.Plugin.DynamicCharge.DynamicCharge).GetMethod("StartDynamicChargeController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null));
                Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path).Dispose();
                DateTime run = DateTime.Now.AddDays(-8);
                XDocument file = XDocument.Load(path);
                file.Root.Element("Event").SetAttributeValue("CreatedTime", run.ToString("o"));
                file.Save(path);

                using (IScheduler scheduler = Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path))
                {
                    SchedulerEventArgs fired = null;
                    ManualResetEventSlim done = new ManualResetEventSlim();
                    scheduler.EventExpired += (sender, e) => { fired = e; done.Set(); };
                    scheduler.Start();

                    Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                    Assert.Equal(run.Date.AddDays(7), fired.ScheduledFor);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
