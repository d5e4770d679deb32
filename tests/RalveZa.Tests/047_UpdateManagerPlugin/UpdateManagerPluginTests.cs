using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Common.LogFile;
using Torritix.Client.Framework.Common.Service.Payload;
using Torritix.Client.Framework.UpdateManager.Plugin;
using Xunit;

namespace RalveZa.Tests.UpdateManagerPlugin
{
    public class UpdateManagerPluginTests
    {
        private const string _Bootstrapper = @"Software\Torritix\AutoUpdatePlugin\Bootstrapper";

        // out/, where the build puts the installer stand-in Setup.exe
        private static readonly string _Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "out"));

        private readonly string _Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        private readonly string _Product = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private sealed class Agent : AgentService
        {
            public Agent(AgentConfigWindows config) : base(config)
            {
            }

            public void Begin() => OnStart(null);

            public void End() => OnStop();
        }

        private Agent NewAgent() => new Agent(new AgentConfigWindows
        {
            ProductName = "UpdateManager",
            LogRootFolder = _Folder,
            ServiceName = _Product + "UpdateManagerService",
            LogFileScheme = RolloverScheme.Daily,
            PluginWildcards = new[] { "Torritix.Client.Framework.UpdateManager.Plugin.dll" }
        });

        // Queues one installer as auto-update does and runs the agent until the plugin has removed the queue.
        private int InstallQueued(string hash, string arguments = "/quiet")
        {
            string installer = Path.Combine(_Folder, "Setup.exe");
            File.Copy(Path.Combine(_Out, "Setup.exe"), installer);
            var item = new ExecutionInfo { FilePath = installer, Arguments = arguments, HashType = HashType.Sha256 };
            item.Hash = hash ?? BitConverter.ToString(SHA256.Create().ComputeHash(File.ReadAllBytes(installer))).Replace("-", "");
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new Queue<ExecutionInfo>(new[] { item }));
            byte[] seed = Encoding.UTF8.GetBytes(_Product + "Seed");
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = hklm.CreateSubKey(_Bootstrapper))
            {
                key.SetValue(_Product, ProtectedData.Protect(stream.ToArray(), SHA256.Create().ComputeHash(seed), DataProtectionScope.LocalMachine));
                key.SetValue(_Product + "Seed", seed);
                hklm.CreateSubKey(@"Software\Torritix\AutoUpdatePlugin\UpdateManager").Dispose();

                var agent = NewAgent();
                agent.Begin();
                Assert.NotNull(agent.FindPluginByType(typeof(IUpdateManagerPlugin)));
                // Mono's registry may show a value gone once another handle of the key closes: wait for the files and status too
                for (int i = 0; i < 300 && (key.GetValue(_Product) != null || File.Exists(installer) || hklm.OpenSubKey(@"Software\Torritix\AutoUpdatePlugin\UpdateManager").GetValue(_Product + "-InstallStatus") == null); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Null(key.GetValue(_Product + "Seed"));
                Assert.False(File.Exists(installer));
                using (var status = hklm.OpenSubKey(@"Software\Torritix\AutoUpdatePlugin\UpdateManager", true))
                {
                    int value = (int)status.GetValue(_Product + "-InstallStatus");
                    status.DeleteValue(_Product + "-InstallStatus");
                    return value;
                }
            }
        }

        [Fact]
        public void QueuedInstallerRunsAndItsStatusIsWritten()
        {
            Assert.Equal((int)InstallStatus.NoRebootRequired, InstallQueued(null));
            Assert.Contains("installed by Setup.exe /quiet", File.ReadAllText(Path.Combine(_Folder, "Setup.log")));
        }

        [Fact]
        public void QueuedInstallerWithoutArgumentsRuns()
        {
            Assert.Equal((int)InstallStatus.NoRebootRequired, InstallQueued(null, string.Empty));
            Assert.Contains("installed by Setup.exe", File.ReadAllText(Path.Combine(_Folder, "Setup.log")));
        }

        [Fact]
        public void AnEmptyFileIsDeleted()
        {
            string path = Path.Combine(_Folder, "Empty.exe");
            File.WriteAllBytes(path, new byte[0]);

            Assert.True(Task.Run(() => RetryFileDeleteHelper.FileDelete(path)).Wait(TimeSpan.FromSeconds(20)));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void QueuedInstallerWithAWrongHashIsRefused()
        {
            Assert.Equal((int)InstallStatus.Incomplete, InstallQueued(new string('0', 64)));
            Assert.False(File.Exists(Path.Combine(_Folder, "Setup.log")));
        }

        [Fact]
        public void AnInstallerThatStartedARestartIsRecordedAsNeedingOne()
        {
            Assert.Equal(InstallStatus.RebootRequired, HelperMethods.InterpretInstallerExitCode(1641));
        }

        [Fact]
        public void RestartAfterAnInstallNeedingItIsRequestedNotDone()
        {
            // shutdown.exe (the stand-in) is built beside the tests, found there as Windows finds it in System32
            string record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shutdown.log");
            File.Delete(record);
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            var item = new ExecutionInfo { RebootEnabled = true, ForceRebootTime = 2 };

            new ClientUpdaterHelper(NewAgent(), Architecture.X64).TriggerRestart(new Dictionary<ExecutionInfo, MsiReturnCodes> { { item, MsiReturnCodes.REBOOT_SCHEDULED } }, "RalveZa");

            Assert.Contains("restart in 2 s requested (not carried out): An update of RalveZa", File.ReadAllText(record));
        }
    }
}
