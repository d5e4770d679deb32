using Torritix.Client.Framework.Security.Interfaces;
using System;

namespace Torritix.Client.Framework.AutoUpdate.Interfaces
{
	public class RegistrationRebootSettings
	{
		/// <summary>
		/// Determines if the product will show a notifification prompting the end user to
		/// reboot before we force a reboot. Defaults to true.
		/// </summary>
		public bool RebootDialogEnabled {get; set;} = true;
		/// <summary>
		/// Minutes between reboot notifications if a reboot is required.
		/// Defaults to 720 minutes (12 hours).
		/// </summary>
		public int SnoozeNagFrequency {get; set;} = (int)TimeSpan.FromHours(12).TotalMinutes;
		/// <summary>
		/// Max times the end user can snooze the notification. Defaults to -1.  If
		/// less than 0, end users can snooze as many times as they want.
		/// </summary>
		public int MaxSnoozes {get; set;} = -1;
		/// <summary>
		/// Amount of time in hours we'll wait before forcibly rebooting.
		/// This gives the application layer time to cleanup and close gracefully
		/// before shutting down the system.
		/// Defaults to 2.
		/// </summary>
		public int ForceRebootTime {get; set;} = 2;
	}

	/// <summary>
	/// Interface to supply Auto update information to the auto update client.
	/// </summary>
	public interface IProductExperienceSettings
	{
		/// <summary>
		/// Should we allow install packages that require the end user to interact (click next, accept EULA, etc)
		/// </summary>
		bool AllowInteractiveInstalls { get; set; }

		/// <summary>
		/// Root directory where the update manager logs should be stored
		/// </summary>
		string UpdateManagerLoggingRootDirectory { get; }

		/// <summary>
		/// Where to copy the supporting dlls to execute MSI installs.
		/// </summary>
		string DependencyExtractionDirectory { get; set; }

		/// <summary>
		/// Where to save the downloaded installation packages.
		/// </summary>
		string InstallerDownloadsDirectory { get; set; }
		/// <summary>
		/// Where to save the downloaded manifest packages.
		/// </summary>
		string ManifestDownloadsDirectory { get; set; }
	}

	/// <summary>
	/// Auto Update Status updates.
	/// Uses an enum to allow localization strings to key off the values.
	/// </summary>
	public enum AutoUpdateStatus
	{
		Disabled,
		WaitingForRegistration,
		WaitingForPoll,
		GettingManifest,
		WaitingToDownload,
		Downloading,
		DownloadComplete,
		Upgrading,
		UpgradeCompleted,
		Startup,
		Initialized,
		PollForAvailableUpdates,
		UpToDate,
		UpdateAvailable,
	}

	public interface IAutoUpdateStatusArgs
	{
		/// <summary>
		/// Update status
		/// </summary>
		AutoUpdateStatus Status { get; }
	}

	/// <summary>
	/// Errors that can occur during auto update.
	/// </summary>
	public enum AutoUpdateError
	{
		ManifestDownloadError,
		ManifestValidationError,
		InstallableItemDownloadError,
		InstallableItemValidationError,
		UpgradeSetupError,
		UpgradeError,
		Cancelled,
		CheckForUpdateThrewException,
		CheckForUpdateTimedOut,
		DownloadTimedOut,
		DownloadAndInstallThrewException,
	}

	public interface IAutoUpdateErrorArgs
	{
		/// <summary>
		/// Error encountered during auto update.
		/// </summary>
		AutoUpdateError Error { get; }
	}

	/// <summary>
	/// Install package types available.
	/// </summary>
	public enum InstallPackageType
	{
		Exe,
		Msi,
	}

	/// <summary>
	/// Architecture of the install package.
	/// </summary>
	public enum Architecture
	{
		Any,
		X86,
		X64,
	}

	/// <summary>
	/// Hash types available to validate downloaded installation packages.
	/// </summary>
	public enum HashType
	{
		Sha2,
		Sha1,
		Md5,
		Sha256,
	}

	/// <summary>
	/// Trigger states to go poll, download, or install into
	/// </summary>
	public enum StateTrigger
	{
		Poll,
		Download,
		Install,
		Cancel,
		DownloadAndInstallRequested,
	}
	
	/// <summary>
	/// Information about a release that is available for update.
	/// </summary>
	public interface IReleaseInfo
	{
		// The version string that the manifest contains.
		string Version { get; }
		/// <summary>
		/// Package type.  Can either be an MSI or an EXE.
		/// </summary>
		InstallPackageType PackageType { get; }
		/// <summary>
		/// If presented, the client will not update to this version until after
		/// the installed version meets the requirements set in this variable.
		/// </summary>
		string MinimumVersionDependency { get; }
	}

	public interface IProductUpgradeCheckInfo
	{
		string ProductName { get; }
		string UpgradeCode { get; }
		System.Collections.Generic.List<IReleaseInfo> ReleasesAvailable { get; }
	}

	public interface IAutoUpdate
	{
		/// Flag to enable and disable updates
		bool IsAutoUpdateEnabled { get; set; }

		/// How long to wait between polls.  Set in seconds.
		int PollingInterval { get; set; }

		/// How long to wait to execute the initial check for updates after
		/// enabling the auto update engine.
		int InitialCheckForUpdateDelay { get; set; }

		/// Event to monitor status updates for auto update
		event EventHandler<IAutoUpdateStatusArgs> AutoUpdateStatusEvent;

		/// Event to monitor for errors during the auto update process
		event EventHandler<IAutoUpdateErrorArgs> AutoUpdateErrorEvent;

		/// <summary>
		/// interface to the auto update settings
		/// </summary>
		IProductExperienceSettings Settings { get; set; }

		/// <summary>
		/// Enables raising triggers to advance the auto update state engine.
		/// </summary>
		bool EnableTriggeredStates { get; set; }

		/// <summary>
		/// Raises a state trigger to advance the state of auto update.
		/// </summary>
		/// <param name="trigger">state identifier to move into.</param>
		void RaiseTrigger(StateTrigger trigger);

		/// <summary>
		/// Registers the product with the auto update system
		/// for this product.
		/// </summary>
		/// <param name="registrationName">Identifier for this product.  Tied to the services between types of registrations.</param>
		/// <param name="cdnUri">Content Distribution network where the manifest files are located.</param>
		/// <param name="manifestFileName">Name of the manifest file on the content distribution network.</param>
		/// <param name="sslCertVerifier">Certificate verifier to validate the cdn network cert.</param>
		/// <param name="manifestCertificateVerifier">Certificate verifier to validate the manifest json cert.</param>
		/// <param name="fileCertificateVerifier">Certificate verifier to validate the mof, msi, or exe file.</param>
		/// <param name="registrationRebootSettingsOverride">Nullable reboot settings used to customize the reboot nag screen behaivor.</param>
		/// <param name="productUpgradeCheckCallback">Function called back when upgrade information is available.  Used to support differential upgrades.</param>
		void RegisterForUpdates(string registrationName, string cdnUri, string manifestFileName,
			ISslCertVerifier sslCertVerifier, IJsonSigningVerifier manifestCertificateVerifier, IFileSigningVerifier fileCertificateVerifier,
			RegistrationRebootSettings registrationRebootSettingsOverride = null,
			Func<IProductUpgradeCheckInfo, IReleaseInfo> productUpgradeCheckCallback = null);

		/// <summary>
		/// Registers the product with the auto update system
		/// for this product.
		/// </summary>
		/// <param name="registrationName">Identifier for this product.  Tied to the services between types of registrations.</param>
		/// <param name="cdnUri">Content Distribution network where the manifest files are located.</param>
		/// <param name="manifestFileName">Name of the manifest file on the content distribution network.</param>
		/// <param name="sslCertVerifier">Certificate verifier to validate the cdn network cert.</param>
		/// <param name="manifestCertificateVerifier">Certificate verifier to validate the manifest json cert.</param>
		/// <param name="fileCertificateVerifier">Certificate verifier to validate the mof, msi, or exe file.</param>
		/// <param name="registrationRebootSettingsOverride">Nullable reboot settings used to customize the reboot nag screen behaivor.</param>
		/// <param name="productUpgradeCheckCallback">Function called back when upgrade information is available.  Used to support differential upgrades.</param>
		void RegisterForUpdates(string registrationName, Uri cdnUri, string manifestFileName,
			ISslCertVerifier sslCertVerifier, IJsonSigningVerifier manifestCertificateVerifier, IFileSigningVerifier fileCertificateVerifier,
			RegistrationRebootSettings registrationRebootSettingsOverride = null,
			Func<IProductUpgradeCheckInfo, IReleaseInfo> productUpgradeCheckCallback = null);
	}
}
