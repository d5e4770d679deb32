/*
 * Plugin entry point that starts a WMI BIOS event listener on construction and turns each user
 * message it reports into a toast. For every event, the raw words are parsed into a MessageBase
 * subclass. The configuration then decides whether a notification is broadcast to other components
 * and whether a toast is shown. The toast text comes from the configured override or from the
 * message's own localized text. Exceptions from parsing or toasting are logged and swallowed, so
 * one bad event does not stop later ones.
 */
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using RalveZa.Contract.BiosAlert;
using RalveZa.Contract.Toast;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message;
using RalveZa.Contract.Notification;
using Microsoft.Win32;


namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    /// <summary>
    /// Bios alert plugins
    /// </summary>
    [PluginInfo(
        // Plugin Name
        Name = "BiosAlert",

        // Plugin Version
        Version = "1.0",

        // Plugin Unique ID
        Id = "6f2ecb5a-542e-45a3-aab9-05ec2269cd6e",

        Description = "Bios Alert Plugin.")]
    public class BiosAlert : Plugin<BiosAlert>, IBiosAlert
    {
        /// <summary>
        /// Toast display time, in seconds, for most alerts.
        /// </summary>
        private const Int32 DEFAULT_ALERTS_EXPIRATION = 10;
        /// <summary>
        /// Used for the turbo mode and privacy state-change alerts, which are also shown non-modal
        /// and cannot be acknowledged.
        /// </summary>
        private const Int32 DEFAULT_ALERTS_SHORT_EXPIRATION = 3;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(BiosAlert));
        private WmiBiosEventListener _wmoBiosEventListener;
        /// <summary>
        /// Created eagerly. If it were null, the handler's checks would show every alert and
        /// broadcast none.
        /// </summary>
        private IAlertConfiguration _alertConfiguration = new AlertConfiguration();

        public BiosAlert(IAgent agent) :
            base(agent)
        {
            // WMI watching begins during construction; an exception from the listener constructor
            // propagates out of this constructor.
            Start();
        }

        private void Start()
        {
            Logger.Info("Starting alert...");
            _wmoBiosEventListener = new WmiBiosEventListener();
            _wmoBiosEventListener.UserMessageArrived += OnUserMessageArrived;
        }

        /// <summary>
        /// Handle wmi message arrive
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void OnUserMessageArrived(Object sender, UInt16[] data)
        {
            try
            {
                Logger.Info("BIOS event: [" + string.Join(", ", data) + "]");
                // Any exception raised while parsing ends up in the catch below, so nothing is
                // toasted for that event.
                MessageBase messageBase = MessageBase.ParseData(data);
                Logger.Info("Toast [" + messageBase.GetType().FullName + "].");
                Boolean acknowledgable = true;
                Boolean modal = true;
                TimeSpan duration = TimeSpan.FromSeconds(DEFAULT_ALERTS_EXPIRATION);
                if (messageBase is UsttModeChangeAlert || messageBase is PrivacyAlert || messageBase is PrivacyScreenAlert)
                {
                    acknowledgable = false;
                    modal = false;
                    // Set shorter timeout for specific alerts
                    duration = TimeSpan.FromSeconds(DEFAULT_ALERTS_SHORT_EXPIRATION);
                }

                // Send broadcast event
                if (_alertConfiguration != null && _alertConfiguration.ShouldBroadcastAlert(messageBase))
                {
                    // Broadcasting and display are decided independently, so an alert can be
                    // broadcast while its toast is disabled, or the reverse.
                    BroadcastEvent(messageBase);
                }

                if (_alertConfiguration == null || _alertConfiguration.IsAlertEnabled(messageBase))
                {
                    // Get the multi-language overriden text if any
                    var text = _alertConfiguration?.GetStringOverride(messageBase, CultureInfo.CurrentCulture);
                    // The message's own Message text is used only when the override is null or
                    // empty; each toast gets a fresh Guid.
                    var template = new BiosAlertToastTemplate(Guid.NewGuid(),
                        messageBase.FriendlyName, "IAlert", duration,
                        string.IsNullOrEmpty(text) ? messageBase.Message : text, modal, acknowledgable, messageBase.Url);
                    var biosAlert = template.ToToast();
                    // Any result other than Success is only logged; the alert is not retried.
                    var status = CommandRouter.Get<IToast>().Add(biosAlert);
                    if (status != ToastAddRemoveResult.Success)
                    {
                        Logger.Info("Toast [" + messageBase.FriendlyName + "] was not added.");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), e);
            }
        }

        /// <summary>
        /// Internal broadcast event for bios alert
        /// </summary>
        /// <param name="alert"></param>
        private void BroadcastEvent(MessageBase alert)
        {
            Logger.Info("Broadcast " + alert.FriendlyName);
            // The notification is named by the alert's friendly name and carries no arguments, so
            // receivers learn only which alert fired.
            CommandRouter?.NotifyAll(Guid.NewGuid(), alert.FriendlyName, new List<NotificationArgument>());
        }

        private void LoadAlertStrings()
        {
            string language = "Default";
            using (RegistryKey lang = Registry.LocalMachine.OpenSubKey(@"Software\Torritix\CommandPowerManager"))
            {
                // Keeps "Default" when the key is missing or the value is absent or not a string.
                language = lang?.GetValue("Language") as String ?? language;
            }

            try
            {
                // Constructing a ResourceManager does not load the resources, so a missing
                // resource set shows up only on lookup, not in this catch.
                StringFinder.ResourceManager = new ResourceManager("Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Resources." + language, Assembly.GetExecutingAssembly());
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), e);
            }
        }
    }
}
