using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using HumanPresenceServiceClient;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.ProximitySensor.Constants;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Settings;
using RalveZa.Tests.Battery;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using Xunit;
using ProximitySensorPlugin = RalveZa.Plugin.ProximitySensor.ProximitySensor;

namespace RalveZa.Tests.ProximitySensor
{
    public class ProximitySensorTests
    {
        /// <summary>
        /// The one plugin of the process (037 allows one instance per plugin), on the User Awareness SDK, whose toasts are
        /// answered by a proxy that records them.
        /// </summary>
        private static readonly Lazy<ProximitySensorPlugin> _Plugin = new Lazy<ProximitySensorPlugin>(() =>
        {
            var plugin = new ProximitySensorPlugin(null);
            typeof(Plugin<ProximitySensorPlugin>).GetProperty("CommandRouter").SetValue(plugin, new ContractFake<IPluginCommandRouter>(call => new ContractFake<IToast>(toastCall =>
            {
                Toasts.Add(toastCall.MethodName);
                return ToastAddRemoveResult.Success;
            }).Object).Object);
            PersistentSettings.IsICSSLibrary = false;
            ProximitySensorConfiguration.Configure();
            return plugin;
        });

        private static readonly List<string> Toasts = new List<string>();

        private static T Call<T>(string method)
        {
            return (T)typeof(ProximitySensorPlugin).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_Plugin.Value, null);
        }

        [Fact]
        public void ThePlatformComesFromTheSensorHubsPciIdAndTheSensorFromTheSensorApi()
        {
            Assert.Equal(Platform.CMLU, Call<Platform>("DetectPlatform"));
            Assert.Equal(SensorType.ToF, _Plugin.Value.DetectSensor());

            string sensors = Path.GetTempFileName();
            File.WriteAllText(sensors, "<Sensors />");
            Environment.SetEnvironmentVariable("SENSOR_DATABASE", sensors);
            try
            {
                Assert.Equal(SensorType.None, _Plugin.Value.DetectSensor());
            }
            finally
            {
                Environment.SetEnvironmentVariable("SENSOR_DATABASE", null);
                File.Delete(sensors);
            }
        }

        [Theory]
        [InlineData(30, 10000)]
        [InlineData(60, 25000)]
        [InlineData(120, 55000)]
        public void TheLockTimerIsSplitIntoLockAfterDimAndPreDimIntervals(int seconds, int lockAfterDimMs)
        {
            _ = _Plugin.Value;
            dynamic client = ProximitySensorConfiguration.HumanPresenceClient;

            Assert.True(client.LockSettings.SetLockTimer(seconds) is SuccessResult);

            LockFeatures features = client.ClientCallBack.GetOptionsByFeature(FeatureType.LockOnLeave, SettingsAccessType.Global).Result;
            Assert.Equal(lockAfterDimMs, features.LockAfterDimInterval);
            Assert.Equal(seconds, (int)client.LockSettings.GetLockTimer());
        }

        [Fact]
        public void ExternalMonitorAndWakeOnApproachToastsAreShownThreeTimesAtMost()
        {
            _ = _Plugin.Value;
            dynamic client = ProximitySensorConfiguration.HumanPresenceClient;
            client.LockSettings.SetIsEnabled(true);
            client.WakeSettings.SetIsEnabled(true);
            IFeatureCallback listener = new RalveZa.Plugin.ProximitySensor.Library.IUASLibrary.FeatureListener();
            Toasts.Clear();

            for (int i = 0; i < 5; i++)
            {
                listener.OnEvent(FeatureType.LockOnLeave, EventType.ExternalMonitorConnected, null);
                listener.OnEvent(FeatureType.WakeOnApproach, EventType.UserDetected, null);
            }

            Assert.Equal(6, Toasts.Count(name => name == nameof(IToast.Add)));
            Assert.Equal(3, (int)PersistentSettings.ExtMonitorConnectedCounter);
            Assert.Equal(3, (int)PersistentSettings.WOAEventCount);
        }

        [Fact]
        public void CameraBasedDetectionOfTheContextSensingSdkReadsBackAsSetAndTheBiosFollows()
        {
            string cameraVisionSensing = "Disabled", sensors = Path.GetTempFileName();
            var settings = new ContractFake<ISettings>(call =>
            {
                switch (call.MethodName)
                {
                    case nameof(ISettings.GetItemList):
                        return new List<SettingsItem> { new SettingsItem(SettingsOwner.Plugin, new DisplayableValue<SettingsName>(new SettingsName((string)call.Args[0])), default, null) };
                    case nameof(ISettings.SetValue):
                        cameraVisionSensing = (string)call.Args[1];
                        return SettingsChangeResult.Success(ValueSetState.Applied);
                    default:
                        return cameraVisionSensing;
                }
            });
            PropertyInfo commandRouter = typeof(Plugin<ProximitySensorPlugin>).GetProperty("CommandRouter");
            object toasts = commandRouter.GetValue(_Plugin.Value);
            commandRouter.SetValue(_Plugin.Value, new ContractFake<IPluginCommandRouter>(call => settings.Object).Object);
            File.WriteAllText(sensors, "<Sensors><Sensor Id=\"EB019CD6-8227-4915-8D24-60C414B79815\" /></Sensors>");
            Environment.SetEnvironmentVariable("SENSOR_DATABASE", sensors);
            PersistentSettings.IsICSSLibrary = true;
            ProximitySensorConfiguration.Configure();
            try
            {
                ProxySettingsItem item = RalveZa.Plugin.ProximitySensor.Settings.ProxySettings.CreateProxySettings().Single(i => (string)i.Name == "CameraBasedDetection");
                foreach (bool value in new[] { true, false })
                {
                    Assert.True(item.SetValue(value) is SuccessResult);
                    Assert.Equal(value, item.GetValue());
                    Assert.Equal(value ? "Enabled" : "Disabled", cameraVisionSensing);
                }
            }
            finally
            {
                commandRouter.SetValue(_Plugin.Value, toasts);
                Environment.SetEnvironmentVariable("SENSOR_DATABASE", null);
                File.Delete(sensors);
                PersistentSettings.IsICSSLibrary = false;
                ProximitySensorConfiguration.Configure();
            }
        }

        [Fact]
        public void TurningStateOffStopsTheIntelServiceAndOnStartsIt()
        {
            _ = _Plugin.Value;
            string database = Path.GetTempFileName();
            File.WriteAllText(database, "<Services><Service Name=\"IntelContextService\" Status=\"Running\" /></Services>");
            Environment.SetEnvironmentVariable("SCM_DATABASE", database);
            try
            {
                Assert.True(SettingsHandler.ValidateStateValue(false) is SuccessResult);
                Assert.Equal("Stopped", (string)XDocument.Load(database).Root.Element("Service").Attribute("Status"));
                Settings.State.Value = false;

                Assert.True(SettingsHandler.ValidateStateValue(true) is SuccessResult);
                Assert.Equal("Running", (string)XDocument.Load(database).Root.Element("Service").Attribute("Status"));
            }
            finally
            {
                Settings.State.Value = true;
                Environment.SetEnvironmentVariable("SCM_DATABASE", null);
                File.Delete(database);
            }
        }
    }
}
