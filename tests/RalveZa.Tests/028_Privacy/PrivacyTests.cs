using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using RalveZa.Contract;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.Privacy;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Xunit;

namespace RalveZa.Tests.Privacy
{
    public class PrivacyTests
    {
        /// <summary>
        /// A contract whose calls are recorded and answered by a function.
        /// </summary>
        private sealed class Recorder<T> : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> _Answer;

            public Recorder(Func<IMethodCallMessage, object> answer) : base(typeof(T))
            {
                _Answer = answer;
            }

            public List<string> Calls { get; } = new List<string>();

            public T Object => (T)GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                Calls.Add(call.MethodName);
                return new ReturnMessage(_Answer(call), null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void TheDiscoverabilityToastIsShownTwiceAtMostAndItsEventEndsWithTheSecond()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            var toast = new Recorder<IToast>(call => ToastAddRemoveResult.Success);
            var router = new Recorder<IPluginCommandRouter>(call => toast.Object);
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

                Assert.Equal(2, toast.Calls.Count(c => c == nameof(IToast.Add)));
                Assert.Empty(scheduler.GetEvents());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
