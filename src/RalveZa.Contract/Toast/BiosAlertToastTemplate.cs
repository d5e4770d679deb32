/*
 * Builds a toast for privacy alerts from a fixed table that maps an alert's friendly name to a
 * description id. The toast has an empty title, lasts three seconds and expires on reboot.
 */
using System;
using System.Collections.Generic;

namespace RalveZa.Contract.Toast
{
    public class BiosAlertToastTemplate : ToastTemplate
    {
        /// <summary>
        /// Toast lifetime in seconds, applied through TimeSpan.FromSeconds.
        /// </summary>
        private const int TIME_SPAN = 3;

        private readonly Dictionary<string, string> _TitleDescrtionMap = new Dictionary<string, string>
        {
            { "Privacy_MicUnlocked"   , "Toast_Privacy_Mic_Unmuted"            },
            { "Privacy_MicLocked"     , "Toast_Privacy_Mic_Muted"              },
            { "Privacy_CameraUnlocked", "Toast_Privacy_CameraShutter_Unlocked" },
            { "Privacy_CameraLocked"  , "Toast_Privacy_CameraShutter_Locked"   },
            { "Privacy_SafeScreenOn"  , "Toast_Privacy_SafeScreen_On"          },
            { "Privacy_SafeScreenOff" , "Toast_Privacy_SafeScreen_Off"         },
        };

        public BiosAlertToastTemplate(Guid id, string friendlyName, string contract, TimeSpan expiry, string message, bool canBeMuted, bool needsConfirmation, string url = null)
        {
            _GenericToastTemplate = new GenericToastTemplate(id, friendlyName, contract, string.Empty, GetDescriptionId(friendlyName), false);
            _GenericToastTemplate.Expiry = TimeSpan.FromSeconds(TIME_SPAN);
            _GenericToastTemplate.ExpiresOnReboot = true;
        }

        private string GetDescriptionId(string friendlyName)
        {
            // The lookup is case-sensitive, and an unmatched name such as "Privacy_Other" yields
            // an empty description id; a null name makes ContainsKey throw.
            if (_TitleDescrtionMap.ContainsKey(friendlyName))
            {
                return _TitleDescrtionMap[friendlyName];
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
