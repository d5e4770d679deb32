/*
 * Builds a restart prompt toast on top of GenericToastTemplate, choosing between a generic and an
 * app-performance set of resource ids by the contract name, then marking the toast to expire on
 * reboot and adding a later button and a now button.
 */
using System;

namespace RalveZa.Contract.Toast
{
    public class RebootRequiredTemplate : ToastTemplate
    {
        private const string GENERIC_REBOOT_TITLE = "Toast_Reboot_Generic_Title";
        private const string GENERIC_REBOOT_DESCRIPTION = "Toast_Reboot_Generic_Description";

        private const string APP_PERFORMANCE_REBOOT_DESCRIPTION = "Toast_Reboot_AppPerf_Description";

        private const string GENERIC_REBOOT_YES_BUTTON_TEXT_ID = "Toast_Reboot_Generic_Button2";

        private const string GENERIC_REBOOT_NO_BUTTON_TEXT_ID = "Toast_Reboot_Generic_Button1";

        private const string APP_PERFORMANCE_REBOOT_YES_BUTTON_TEXT_ID = "Toast_Reboot_AppPerf_Button2";

        private const string APP_PERFORMANCE_REBOOT_NO_BUTTON_TEXT_ID = "Toast_Reboot_AppPerf_Button1";

        private const string APP_PERFORMANCE_CONTRACT_NAME = "IAppPerformance";

        private readonly bool _IsAppPerformance;

        public RebootRequiredTemplate(
            Guid id,
            string contract)
        {
            // Case-insensitive, culture-invariant match, so "iappperformance" also selects the
            // app-performance variant; any other contract, including null, gets the generic one.
            _IsAppPerformance = (string.Compare(APP_PERFORMANCE_CONTRACT_NAME, contract,
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CompareOptions.IgnoreCase) == 0);

            // The app-performance variant passes an empty title, which GenericToastTemplate skips,
            // so its toast has only the description as a text child.
            _GenericToastTemplate = new GenericToastTemplate(
                id,
                _IsAppPerformance
                    ? RebootToastType.RalveZaAppPerformanceRebootToast.ToString()
                    : RebootToastType.RalveZaGenericRebootToast.ToString(),
                contract,
                _IsAppPerformance ? string.Empty : GENERIC_REBOOT_TITLE,
                _IsAppPerformance ? APP_PERFORMANCE_REBOOT_DESCRIPTION : GENERIC_REBOOT_DESCRIPTION,
                false);

            InitRebootToast();
        }

        private void InitRebootToast()
        {
            _GenericToastTemplate.ExpiresOnReboot = true;
            // Later is added before now, so Buttons holds RestartLater at index 0 and RestartNow
            // at index 1; both fit, since a fresh template has no actions and the texts are
            // non-empty.
            _GenericToastTemplate.AddButton(
                _IsAppPerformance
                    ? APP_PERFORMANCE_REBOOT_NO_BUTTON_TEXT_ID
                    : GENERIC_REBOOT_NO_BUTTON_TEXT_ID,
                GenericToastAction.RestartLater.ToString(),
                ToastButtonType.Default);

            _GenericToastTemplate.AddButton(
                _IsAppPerformance
                    ? APP_PERFORMANCE_REBOOT_YES_BUTTON_TEXT_ID
                    : GENERIC_REBOOT_YES_BUTTON_TEXT_ID,
                GenericToastAction.RestartNow.ToString(),
                ToastButtonType.Default);
        }
    }
}
