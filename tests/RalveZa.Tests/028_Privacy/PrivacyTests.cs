using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RalveZa.Contract;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.Privacy;
using RalveZa.Tests.Battery;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Xunit;

namespace RalveZa.Tests.Privacy
{
    public class PrivacyTests
    {
        [Fact]
        public void TheDiscoverabilityToastIsShownTwiceAtMostAndItsEventEndsWithTheSecond()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            var toast = new ContractFake<IToast>(call => ToastAddRemoveResult.Success);
            var router = new ContractFake<IPluginCommandRouter>(call => toast.Object);
            var plugin = new RalveZa.Plugin.Privacy.Privacy(null);
            var scheduler = new PluginScheduler<RalveZa.Plugin.Privacy.Privacy>(Torritix.Obviria.Scheduler.Scheduler.GetScheduler(path), true);
            typeof(Plugin<RalveZa.Plugin.Privacy.Privacy>).GetProperty("CommandRouter").SetValue(plugin, router.Object);
            typeof(Plugin<RalveZa.Plugin.Privacy.Privacy>).GetProperty("Scheduler").SetValue(plugin, scheduler);
            MethodInfo process = typeof(RalveZa.Plugin.Privacy.Privacy).GetMethod("ProcessDiscoverabilityEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                ((Task)process.Invoke(plugin, null)).Wait();
                Assert.Single(scheduler.GetEvents());
                ((Task)process.Invoke(plugin, null)).Wait();
                ((Task)process.Invoke(plugin, null)).Wait();

                Assert.Equal(2, toast.Calls.Count(c => c.MethodName == nameof(IToast.Add)));
                Assert.Empty(scheduler.GetEvents());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
