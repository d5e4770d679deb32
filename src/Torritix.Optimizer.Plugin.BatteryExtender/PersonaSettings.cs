/*
 * Translates a Persona into a bundle of power settings applied through ISetPersonaState. Corridor
 * Warrior and Marathon apply the same battery-saving values, High Performance applies performance
 * values, and every other persona, None included, only sets the power mode to Balanced. The two
 * battery-saving personas first raise a one-time change toast, guarded by a persisted flag. Within
 * a persona every setter is called even after an earlier one fails, and the method returns false
 * if any of them failed.
 */
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using System;

namespace RalveZa.Plugin.BatteryExtender
{
    public class PersonaSettings : IPersonaSettings
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PersonaSettings));
        /// <summary>
        /// Wraps the framework's policy lookup so PromptUserOfChange reads the headless-mode policy
        /// through one delegate.
        /// </summary>
        private static readonly Func<ConfigPolicy, string> _GetConfigPolicy = (configPolicy) => ConfigurationManager.GetConfigPolicy(configPolicy);
        ISetPersonaState _setPersonaState;
        /// <summary>
        /// Identifiers handed to GenericToastTemplate when building the change notice toast.
        /// </summary>
        private string friendlyName = @"BatteryExtenderChangeNotice";
        private string contract = @"IBatteryExtender";
        private string toastTitle = @"Toast_DynamicCharge_ChargeMode_Title";
        private string toastDescription = @"Toast_BatteryExtender_CorridorMarathon_Description";

        public PersonaSettings()
        {
            // The concrete setter resolves ISettings from the running plugin instance on every
            // call, so persona methods only work once the plugin is running.
            _setPersonaState = new SetPersonaState();
        }

        /// <summary>
        /// Returns false when the chosen persona reports a failed setting or when any exception
        /// escapes the setters, which includes read and cast failures from SetPersonaState.
        /// </summary>
        public bool SetPersonaSettings(Persona persona)
        {
            bool rCode = true;

            try
            {
                switch (persona)
                {
                    case Persona.DesktopReplacement:
                       rCode = SetDesktopReplacement();
                        break;
                    case Persona.CorridorWarrior:
                        rCode = SetCorridorWarrior();
                        break;
                    case Persona.HighPerformanceUser:
                        rCode = SetHighPerformanceUser();
                        break;
                    case Persona.MarathonUser:
                        rCode = SetMarathonUser();
                        break;
                    // Persona.None and any undefined enum value fall back to the desktop
                    // replacement settings.
                    default:
                        rCode = SetDesktopReplacement();
                        break;
                }
            }
            catch (Exception e)
            {
                _Logger.Error("PersonaSettings: Exception in setting persona", e);
                rCode = false;
            }

            return rCode;
        }

        /// <summary>
        /// Changes only the power mode; video, playing-video and graphics plan values set by
        /// another persona stay as they are.
        /// </summary>
        public bool SetDesktopReplacement()
        {
            return _setPersonaState.SetEPP(EffectivePowerMode.Balanced);
        }

        public bool SetCorridorWarrior()
        {
            bool rCode = true;
            // The prompt comes before any setting is applied, and the flag is set right after
            // because PromptUserOfChange never throws, so later calls skip the prompt even when
            // the toast was suppressed or failed.
            if (!PersistentSettings.notifiedUserOfPowerChange)
            {
                PromptUserOfChange();
                PersistentSettings.notifiedUserOfPowerChange = true;
            }

            // Each result only clears rCode and never returns early, so all four settings are
            // attempted; passing true saves each prior value into PersistentSettings.
            if (!_setPersonaState.SetEPP(EffectivePowerMode.BetterBattery))
            {
                rCode = false;
            }
            if(!_setPersonaState.SetVideoPlayback("PowerSavingBias", true))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetPlayingVideo("OptimizePowerSavings", true))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetIntelGfxPowerPlan("OptimizeBattery", true))
            {
                rCode = false;
            }
            return rCode;
        }

        /// <summary>
        /// Applies exactly the same steps and values as SetCorridorWarrior, including sharing its
        /// notification flag.
        /// </summary>
        public bool SetMarathonUser()
        {
            bool rCode = true;

            if (!PersistentSettings.notifiedUserOfPowerChange)
            {
                PromptUserOfChange();
                PersistentSettings.notifiedUserOfPowerChange = true;
            }

            if (!_setPersonaState.SetEPP(EffectivePowerMode.BetterBattery))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetVideoPlayback("PowerSavingBias", true))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetPlayingVideo("OptimizePowerSavings", true))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetIntelGfxPowerPlan("OptimizeBattery", true))
            {
                rCode = false;
            }

            return rCode;
        }

        public bool SetHighPerformanceUser()
        {
            bool rCode = true;
            // A current BestPerformance mode is left in place rather than lowered to Balanced; any
            // other mode is set to Balanced, and only that write can fail this branch.
            if (_setPersonaState.GetEPP() == EffectivePowerMode.BestPerformance)
            {
                _Logger.Info("PersonaSettings:EPP set to BestPerformance - Not setting EPP for High Performance user.");
            }

            else if (!_setPersonaState.SetEPP(EffectivePowerMode.Balanced))
            {
                rCode = false;
            } 
            // These three run whatever happened with the power mode, with performance-oriented
            // values.
            if (!_setPersonaState.SetVideoPlayback("PerformanceBias", true))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetPlayingVideo("OptimizeVideoQuality", true))
            {
                rCode = false;
            }
            if (!_setPersonaState.SetIntelGfxPowerPlan("OptimizePerformance", true))
            {
                rCode = false;
            }

            return rCode;
        }

        /// <summary>
        /// Any exception, including one from a metadata object that is missing or of another type,
        /// is logged and swallowed so the persona settings still get applied.
        /// </summary>
        private void PromptUserOfChange()
        {
            try
            {
                string headlessMode = _GetConfigPolicy(ConfigPolicy.HeadlessMode);

                // Only the policy text "true", in any letter case, counts as headless; a null or
                // other value lets the toast proceed.
                if ("true".Equals(headlessMode, StringComparison.OrdinalIgnoreCase))
                {
                        _Logger.Info("PersonaSettings:In Headless Mode - Not sending Toast notification for BatteryExtenderChangeNotice.");
                        return;
                }

                SettingsMetadata metadata = Settings.State.GetMetadata() as SettingsMetadata;
                // A locked State setting suppresses the toast.
                if (metadata.IsLocked)
                {
                    _Logger.Info("PersonaSettings:BatteryExtender Plugin locked - Not sending Toast notification for BatteryExtenderChangeNotice.");
                    return;
                }

                // A fresh Guid is used for each toast.
                GenericToastTemplate template = new GenericToastTemplate(Guid.NewGuid(), friendlyName, contract, toastTitle, toastDescription);
   
                var toaster = Plugin<BatteryExtender>.Instance.CommandRouter.Get<IToast>();
                ToastNotificationModel toastModel = template.ToToast();

                // A result other than Success is only logged; the caller still treats the user as
                // notified.
                if (toaster.Add(toastModel) != ToastAddRemoveResult.Success)
                {
                    _Logger.Error("PersonaSettings:Failed to send Toast notification for BatteryExtenderChangeNotice.");
                }
                else
                {
                    _Logger.Info("PersonaSettings:Sent Toast notification for BatteryExtenderChangeNotice.");
                }
            }
            catch (Exception e)
            {
                _Logger.Error("PersonaSettings:Failed to send Toast notification for BatteryExtenderChangeNotice.", e);
            }
        }
    }

}
