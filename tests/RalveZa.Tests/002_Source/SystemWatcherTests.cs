using System;
using System.IO;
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
    }
}
