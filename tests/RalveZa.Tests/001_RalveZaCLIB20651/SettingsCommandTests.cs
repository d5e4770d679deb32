using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RalveZa.Cli;
using RalveZa.Cli.Exceptions;
using Torritix.Enterprise.Client.Framework.Extension;
using RalveZa.Contract.Settings;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using Xunit;
using static RalveZa.Tests.Cli.CommandLineTests;

namespace RalveZa.Tests.Cli
{
    /// <summary>
    /// The CLI against the Settings plugin behind a command router on the endpoint the CLI uses, opened once per test run
    /// (Mono's named pipe listener does not open again on a name it has closed). The CLI leaves its channels open, as
    /// its process ends after one command; here the collector closes them before each test.
    /// </summary>
    [Collection(nameof(ServiceFixture))]
    public class SettingsCommandTests
    {
        private readonly ServiceFixture _Fixture;

        public SettingsCommandTests(ServiceFixture fixture)
        {
            _Fixture = fixture;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>One command, after a pause in which the listener takes up the next connection, as between two CLI runs.</summary>
        private static string Call(ReturnCodes expected, params string[] args)
        {
            Thread.Sleep(200);
            return Output(() => Assert.Equal(expected, Run(args)));
        }

        private ISettings Settings => (ISettings)_Fixture.Agent.FindPluginByContractName(nameof(ISettings), true);

        [Fact]
        public void GetListsTheCategoriesOfSettings()
        {
            Assert.Contains(": MemoryPerformance", Call(ReturnCodes.Success, "/get", "-listcategories"));
        }

        [Fact]
        public void GetTakesACategoryOrSettingNameInAnyCase()
        {
            Assert.Contains("Name: MemoryPerformance.Level", Call(ReturnCodes.Success, "/get", "-category=memoryperformance"));
            Assert.Contains("SupportedValues: [ Low, High ]", Call(ReturnCodes.Success, "/get", "-name=memoryPerformance.level"));
        }

        [Fact]
        public void ConfigureSetsTheSupportedValueMatchingTheGivenOne()
        {
            Call(ReturnCodes.Success, "/configure", "-name=MemoryPerformance.Level", "-value=low");

            Assert.Equal("Low", Settings.GetValue(new SettingsName("IMemoryPerformance.Level")));
        }

        [Fact]
        public void ConfigureFailsForAValueThatIsNotSupported()
        {
            Assert.Contains("Code: UnsupportedValue", Call(ReturnCodes.Failure, "/configure", "-name=MemoryPerformance.Level", "-value=Medium"));
        }

        [Fact]
        public void GetOfACategoryWithoutSettingsIsAnUnsupportedSetting()
        {
            Assert.Throws<UnsupportedSettingException>(() => Call(ReturnCodes.Failure, "/get", "-category=Sample"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithoutTheServiceTheCliExitsWithServiceNotRunning(bool socketLeftBehind)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            if (socketLeftBehind)
            {
                // The pipe's socket as a service that ended leaves it: bound, nobody listening.
                var endPoint = (EndPoint)Activator.CreateInstance(Type.GetType("Mono.Unix.UnixEndPoint, Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756"), Path.Combine(folder, "CoreFxPipe_CommandRouter"));
                using (var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
                {
                    socket.Bind(endPoint);
                }
            }
            var start = new ProcessStartInfo("mono", "RalveZa.Cli.exe /get -listcategories")
            {
                WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "out"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["TMPDIR"] = folder;

            using (var cli = Process.Start(start))
            {
                try
                {
                    Assert.True(cli.WaitForExit(30000));
                    Assert.Contains("Unable to communicate to Torritix Optimizer service", cli.StandardOutput.ReadToEnd());
                    Assert.Equal((int)ReturnCodes.DoServiceIsNotRunning, cli.ExitCode);
                }
                finally
                {
                    if (!cli.HasExited)
                    {
                        cli.Kill();
                    }
                }
            }
        }
    }
}
