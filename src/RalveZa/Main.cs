using System;
using System.Threading;
using System.Windows.Forms;
using LorveVan;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.LogFile;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Notification;
using RalveZa.CommandRouter;

namespace RalveZa.Service
{
    /// <summary>
    /// The RalveZa service: the agent that hosts the plugins and serves them through the command router.
    /// </summary>
    public sealed class Main : AgentService
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Main));

        private HiddenForm _HiddenForm;
        private IScheduler _Scheduler;
        private CommandRouterHost _CommandRouterHost;

        public Main() : base(new AgentConfigWindows
        {
            ProductName = "RalveZa",
            ProductVersion = ApplicationData.Version.ToString(),
            ServiceName = RalveZa.Communication.Configuration.ServiceName,
            FailureRecoveryAction = FailureAction.Restart,
            StopAgentOnShutdown = true,
            LogFileScheme = RolloverScheme.Daily,
            PluginWildcards = new[] { "Torritix.Client.Framework.AutoUpdate.Plugin.dll" }
        })
        {
        }

        protected override void OnStart(string[] args)
        {
            global::RalveZa.Service.Log.Configure();
            _Logger.Info("RalveZa service starting");

            StartHiddenForm();

            ConfigurationManager.Initialize();
            ConfigurationManager.SetupAutoUpdate();

            this.SetEventManager(new EventManager());
            _Scheduler = Scheduler.GetScheduler(ApplicationData.GetLocalPathName("Scheduler.dat"));
            this.SetScheduler(_Scheduler);

            base.OnStart(args);

            PluginManager.Initialize(this);

            _CommandRouterHost = new CommandRouterHost(this);
            _CommandRouterHost.Open();

            PluginManager.ActivatePlugins();

            // started once the plugins listen (several subscribe on activation), so that the events that fell due while
            // the service was stopped reach them
            _Scheduler.Start();

            _Logger.Info("RalveZa service started");
        }

        protected override void OnStop()
        {
            _Logger.Info("RalveZa service stopping");

            _CommandRouterHost?.Close();
            base.OnStop();
            PluginManager.Close();
            _Scheduler?.Stop();
            _HiddenForm?.Invoke((Action)_HiddenForm.Close);

            _Logger.Info("RalveZa service stopped");
        }

        private void StartHiddenForm()
        {
            using (var created = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    _HiddenForm = new HiddenForm();
                    _HiddenForm.Load += (sender, e) => created.Set();
                    Application.Run(_HiddenForm);
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                created.Wait();
            }
        }
    }
}
