using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Threading;
using LorveVan;
using Torritix.Enterprise.Client.Framework.Plugin.BiosAlert;
using Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message;
using Xunit;

namespace RalveZa.Tests.BiosAlert
{
    public class BiosAlertTests
    {
        [Fact]
        public void UserMessageRecordsOfADroppedBiosEventReachTheListenerAndOtherRecordsDoNot()
        {
            // Records of UTF-16 words: length (type and data), type, data; a zero length ends them.
            ushort[] words = { 3, 0x10, 1, 2, 7, 0x12, 3, 0, 16, 0, 0, 0, 0 };
            string bytes = string.Concat(words.SelectMany(BitConverter.GetBytes).Select(b => $"<Item>{b}</Item>"));
            string events = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ManagementEventWatcher).Assembly.CodeBase).LocalPath), "Wmi", "Events");
            string file = Path.Combine(events, Guid.NewGuid() + ".xml");
            var listener = new WmiBiosEventListener();
            ushort[] message = null;
            var arrived = new ManualResetEventSlim();
            listener.UserMessageArrived += (s, data) => { message = data; arrived.Set(); };
            try
            {
                File.WriteAllText(file + ".tmp", $@"<Instance Class='BIOSEvent' Namespace='root\wmi'><Property Name='Data' Type='object'>
                    <Instance Class='BIOSEventData'><Property Name='Bytes' Type='uint8[]'>{bytes}</Property></Instance></Property></Instance>");
                File.Move(file + ".tmp", file);

                Assert.True(arrived.Wait(TimeSpan.FromSeconds(5)));
                Assert.Equal(new ushort[] { 3, 0, 16, 0, 0, 0 }, message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AStringFoundAsTheConsoleUserLeavesTheOtherThreadsTheirUser()
        {
            long self = (long)WindowsIdentity.GetCurrent().Token;
            var users = new HashSet<long>();
            var done = new ManualResetEventSlim();
            var other = new Thread(() =>
            {
                while (!done.IsSet)
                {
                    users.Add((long)WindowsIdentity.GetCurrent().Token);
                }
            });
            Environment.SetEnvironmentVariable("WTS_CONSOLE_USER", "nobody");
            other.Start();
            try
            {
                for (int i = 0; i < 100; i++)
                {
                    Assert.Equal("system", StringFinder.FindStringResource("System"));
                }
            }
            finally
            {
                done.Set();
                other.Join();
                Environment.SetEnvironmentVariable("WTS_CONSOLE_USER", null);
            }

            Assert.Equal(new[] { self }, users);
        }

        [Fact]
        public void UserMessagesParseIntoTheirCategoryAlertsAndNames()
        {
            Assert.Equal("NotebookBattery_HealthPoor_Replace", MessageBase.ParseData(new ushort[] { 3, 0, 16, 0, 0, 0 }).FriendlyName);
            Assert.Equal("Privacy_CameraLocked", MessageBase.ParseData(new ushort[] { 14, 2, 0 }).FriendlyName);
            Assert.Equal("Privacy_CameraUnlocked", MessageBase.ParseData(new ushort[] { 14, 2, 2 }).FriendlyName);
            // USB-C: the billboard error is the cause before a power or dock error.
            Assert.Equal("UsbCtypeStatus_DockPortDeviceIncompatibility", MessageBase.ParseData(new ushort[] { 8, 16, 1, 1 }).FriendlyName);
            Assert.IsType<DualAdapterAlert>(MessageBase.ParseData(new ushort[] { 2, 0, 4, 0, 0, 0 }));
            Assert.Null(MessageBase.ParseData(new ushort[] { 7, 0, 1 }));
        }

        [Fact]
        public void AMessageRuleOverridesItsCategoryRuleAndAnAlertWithoutRuleIsOff()
        {
            string folder = Path.Combine(ApplicationData.InstallFolder, "Plugins", "BiosAlert");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "BiosAlert.xml"), @"<Configuration>
                <AlertCategory><Category>NotebookBattery</Category><Enable>true</Enable><Broadcast>false</Broadcast></AlertCategory>
                <AlertMessage><FriendlyName>NotebookBattery_HealthPoor_Replace</FriendlyName><Enable>false</Enable><Broadcast>true</Broadcast>
                    <OverrideTitle>Replace the battery</OverrideTitle></AlertMessage></Configuration>");
            var configuration = new AlertConfiguration();
            File.Delete(Path.Combine(folder, "BiosAlert.xml"));
            var ruled = MessageBase.ParseData(new ushort[] { 3, 0, 16, 0, 0, 0 });
            var inCategory = MessageBase.ParseData(new ushort[] { 3, 0, 2, 0, 0, 0 });
            var unruled = MessageBase.ParseData(new ushort[] { 14, 2, 0 });

            Assert.False(configuration.IsAlertEnabled(ruled));
            Assert.True(configuration.ShouldBroadcastAlert(ruled));
            Assert.Equal("Replace the battery", configuration.GetStringOverride(ruled));
            Assert.True(configuration.IsAlertEnabled(inCategory));
            Assert.False(configuration.ShouldBroadcastAlert(inCategory));
            Assert.False(configuration.IsAlertEnabled(unruled) || configuration.ShouldBroadcastAlert(unruled));
        }
    }
}
