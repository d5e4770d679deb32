using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading;
using LorveVan;
using LorveVan.ManagementEvent;
using Xunit;

namespace RalveZa.Tests.Source
{
    public class SystemWatcherTests
    {
        [Fact]
        public void NotebookChassisOfTheRepositoryCanContainBattery()
        {
            Assert.True(SystemInfo.CanContainBattery());
        }

        [Fact]
        public void DesktopChassisCannotContainBattery()
        {
            SystemInfo.CanContainBattery();
            string repository = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(repository, @"<Repository><Namespace Name='root\cimv2'><Class Name='Win32_SystemEnclosure'><Instance>
                <Property Name='ChassisTypes' Type='uint16[]'><Item>3</Item></Property></Instance></Class></Namespace></Repository>");
            AppDomain domain = AppDomain.CreateDomain("desktop", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Environment.SetEnvironmentVariable("WMI_REPOSITORY", repository);
                domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("battery", SystemInfo.CanContainBattery()));
                Assert.False((bool)domain.GetData("battery"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
                AppDomain.Unload(domain);
                File.Delete(repository);
            }
        }

        [Fact]
        public void ProcessStartedAndStoppedRaiseTheCallbacks()
        {
            string program = Path.Combine(Path.GetTempPath(), "sleep-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            File.Copy("/bin/sleep", program);
            var started = new ManualResetEventSlim();
            var stopped = new ManualResetEventSlim();
            EventArrivedEventHandler onStart = (s, e) => { if ((string)e.NewEvent["ProcessName"] == Path.GetFileName(program)) started.Set(); };
            EventArrivedEventHandler onStop = (s, e) => { if ((string)e.NewEvent["ProcessName"] == Path.GetFileName(program)) stopped.Set(); };
            ProcessWatcher.AddStartEventCallback(onStart);
            ProcessWatcher.AddStopEventCallback(onStop);
            try
            {
                Process.Start("chmod", "+x " + program).WaitForExit();
                Process.Start(program, "1").Dispose();
                Assert.True(started.Wait(TimeSpan.FromSeconds(5)));
                Assert.True(stopped.Wait(TimeSpan.FromSeconds(5)));
            }
            finally
            {
                ProcessWatcher.RemoveStartEventCallback(onStart);
                ProcessWatcher.RemoveStopEventCallback(onStop);
                File.Delete(program);
            }
        }

        [Fact]
        public void MainsOffLineIsNotPluggedIn()
        {
            string supplies = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(supplies, "AC"));
            File.WriteAllText(Path.Combine(supplies, "AC", "type"), "Mains\n");
            File.WriteAllText(Path.Combine(supplies, "AC", "online"), "0\n");
            try
            {
                Environment.SetEnvironmentVariable("KERNEL32_POWER_SUPPLY", supplies);
                Assert.False(SystemPowerWatcher.IsSystemPluggedIn());
            }
            finally
            {
                Environment.SetEnvironmentVariable("KERNEL32_POWER_SUPPLY", null);
                Directory.Delete(supplies, true);
            }
        }

        [Fact]
        public void DroppedPowerEventRaisesTheCallback()
        {
            var arrived = new ManualResetEventSlim();
            EventArrivedEventHandler onPower = (s, e) => { if (Convert.ToInt32(e.NewEvent["EventType"]) == 10) arrived.Set(); };
            string events = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ManagementEventWatcher).Assembly.CodeBase).LocalPath), "Wmi", "Events");
            string file = Path.Combine(events, Guid.NewGuid() + ".xml");
            SystemPowerWatcher.AddEventArrivedCallback(onPower);
            try
            {
                File.WriteAllText(file + ".tmp", "<Instance Class='Win32_PowerManagementEvent'><Property Name='EventType' Type='uint16'>10</Property></Instance>");
                File.Move(file + ".tmp", file);
                Assert.True(arrived.Wait(TimeSpan.FromSeconds(5)));
            }
            finally
            {
                SystemPowerWatcher.RemoveEventArrivedCallback(onPower);
                File.Delete(file);
            }
        }
    }
}
