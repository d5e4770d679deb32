using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using System.Globalization;
using System.Security;
using System.Collections.Generic;

namespace ExpressConnectApi
{
	internal class MAIN
	{
		internal const string								DbgHdr = "[MITARIX]";

		/// <summary>
		/// Token returned by Art(); replaced only by non-null values from Initialize or UpdateArt.
		/// </summary>
		private static string								_Tok = "";
		internal static bool									UnauthorizedPipeAccess = false;
		public static Mutex									DataStateMutex = new Mutex();
		public static Mutex									ConfigWriteMutex = new Mutex();
		private static bool									ServiceRunning = false;
		internal static int									SelectedIndex = 0;
		internal static string								SelectedGuid = "";
		internal static UInt64								BootCounter = 0;
		internal static UInt64								NumWifiAdapters = 0;
		/// <summary>
		/// Shared by all four APScoreMaxDefault getters, so each call overwrites the value the
		/// previous one read.
		/// </summary>
		internal static UInt64								MaxScoreDefault = 0;
		internal static string								SystemGuidString = "";
		internal static string								ProfileNetworksJsonString = "";
		internal static bool								NeedToSendCurrentDirectory = true;

		/// <summary>
		/// Callback supplied by the client; CallStrobeClient returns null while it is unset or
		/// after DisconnectStrobe.
		/// </summary>
		private static Func<string, string>					_StrobeClient = null;

		internal static Thread								m_NotificationThread = null;
		internal static bool								m_NotificationThreadRun = true;
		internal static IExpressConnectNotifyClient			m_NotificationClient = null;

		/// <summary>
		/// Time of the last pipe probe, used by IsServiceRunning to throttle probes to one per five
		/// seconds while the service is up.
		/// </summary>
		private static DateTime								lastSvcPoll = DateTime.Now;




		// ---------------- REGION: CATEGORY--TOP LEVEL e.g., INITIALIZATION-RELATED  ----------------
		public static bool Initialize(string art, string art2, Func<string, string> ClientStrobe)
		{
			_StrobeClient = ClientStrobe;
			// art is applied before the service probe and adapter read; art2, if non-null,
			// replaces it afterwards, before the client directory is sent.
			if (art != null) {
				_Tok = art;
			}

			ServiceRunning = PIPE_HELPER.SendUINoDelay(0, "", true, false);

			REGISTRY.GetRegistryNumWifiAdapters(ref NumWifiAdapters);


			if (art2 != null) {
				_Tok = art2;
			}

			// If sending the directory fails, NeedToSendCurrentDirectory stays true so the send
			// can be retried later.
			if (PIPE_HELPER.SendClientDirectory(Directory.GetCurrentDirectory())) {
				NeedToSendCurrentDirectory = false;
			}

			return ServiceRunning;
		}

		internal static string CallStrobeClient(string x)
		{
			try {
				if (_StrobeClient != null) {
					// Exceptions thrown by the client callback are logged and turned into a null
					// result.
					return _StrobeClient(x);
				}
			}
			catch (Exception e) {
                DEBUG.DEBUG_OUT(101, "CallStrobeClient - EXCEPTION " + e.Message + "\n");
                Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + "CallStrobeClient - EXCEPTION " + e.Message);
            }
			return null;
		}

		internal static void DisconnectStrobe()
		{
			_StrobeClient = null;
		}

		internal static void UpdateArt(string art)
		{
			if (art != null) {
				_Tok = art;
			}
		}

		public static void Dispose()  // Called by client when unregistering their callback either due to plugin unregistration or when the target process would exit soon.
		{
            DEBUG.DEBUG_OUT(101, "MAIN-Dispose() - killing notification thread\n");
            Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + "MAIN-Dispose(): killing notification thread");

			// The thread is stopped before the pipes are disposed, so its pipe wait is not left on
			// a disposed pipe.
			KillNotificationThread(true);

			PIPE_HELPER.DisposeAllPipes();
		}

		internal static string Art()
		{
			return ExpressConnectApi.MAIN._Tok;
		}

		[SecurityPermission(SecurityAction.Demand, ControlThread = true)]
		internal static void KillNotificationThread(bool force)
		{
			// Clearing the flag alone ends the loop at its next check; without force the thread
			// reference is kept, so StartNotificationThread will not create a second thread.
			m_NotificationThreadRun = false;

			if (force == true && m_NotificationThread != null) {
				// The interrupt wakes the thread from its one-second sleep; if it has not finished
				// within 1000 ms it is aborted.
				m_NotificationThread.Interrupt();  // Using this approach to EXIT won't get the thread out of the on-pipe-hang situation.

				try {
					if (m_NotificationThread.Join(1000) == false) {
						m_NotificationThread.Abort();  // <== With this, long pipe hangs still present, and still catches an exception for interrupt, but not abort... because hanging outside of pipe code perhaps.
					}
				}
				catch (Exception e) {
                    DEBUG.DEBUG_OUT(101, "KillNotificationThread - EXCEPTION " + e.Message + "\n");
                    Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + "KillNotificationThread - EXCEPTION " + e.Message);
                }
				m_NotificationThread = null;
			}
		}

		internal static void StartNotificationThread()
		{
			try {
				// The flag is set even when a thread already exists, which lets a thread stopped
				// without force continue its loop.
				m_NotificationThreadRun = true;
				if (m_NotificationThread == null) {
					ThreadStart refTS = new ThreadStart(NotificationThreadFunc);
					m_NotificationThread = new Thread(refTS);
					m_NotificationThread.Start();
				}
			}
			catch (Exception e) {
                DEBUG.DEBUG_OUT(101, "StartNotificationThread - EXCEPTION " + e.Message + "\n");
                Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + "StartNotificationThread - EXCEPTION " + e.Message);
            }
		}


		public static bool IsServiceRunning()
		{
			DateTime now = DateTime.Now;
			// Only a true result is cached: e.g. a probe 3 s ago returns true without touching the
			// pipe, one 6 s ago re-probes. A false result always re-probes.
			if (ServiceRunning) {
				long diffTicks = now.Ticks - lastSvcPoll.Ticks;
				TimeSpan ts = new TimeSpan(diffTicks);

				// Don't hit the svc/pipe every time..
				if (ts.TotalSeconds < 5)
					return true;
			}

			ServiceRunning = PIPE_HELPER.SendUINoDelay(0, "", true, true);

			lastSvcPoll = now;
			return ServiceRunning;
		}

		public static string SystemGuid()
		{
			REGISTRY.GetRegistrySystemGuid(ref SystemGuidString);
			return SystemGuidString;
		}

		public static string ProfiledNetworksJson()
		{
			REGISTRY.GetProfiledNetworksJson(ref ProfileNetworksJsonString);
			return ProfileNetworksJsonString;
		}

		public static UInt64 GetBootCounter ()
		{
			REGISTRY.GetRegistryBootCounter(ref BootCounter);
			return BootCounter;
		}

		public static UInt64 GetNumWifiAdapters()
		{
			REGISTRY.GetRegistryNumWifiAdapters(ref NumWifiAdapters);
			return NumWifiAdapters;
		}

		public static UInt64 APScoreMaxDefault()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault(ref MaxScoreDefault);
			return MaxScoreDefault;
		}


		public static UInt64 APScoreMaxDefault_AC()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault_AC(ref MaxScoreDefault);
			return MaxScoreDefault;
		}

		public static UInt64 APScoreMaxDefault_Mid_AC()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault_Mid_AC(ref MaxScoreDefault);
			return MaxScoreDefault;
		}

		public static UInt64 APScoreMaxDefault_Low_AC()
		{
			REGISTRY.GetRegistryAPScoreMaxDefault_Low_AC(ref MaxScoreDefault);
			return MaxScoreDefault;
		}


		public static bool IsUserAdministrator()
		{
			try {
				// Any failure while resolving the identity or role is reported as not
				// administrator.
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (UnauthorizedAccessException) {
				return false;
			}
			catch (Exception) {
                return false;
			}
		}

		// Potential for Thread.Sleep without admin...
		public static bool Sleep(int ms)
		{
			try {
				// Interrupts and other exceptions are reported as false instead of propagating.
				Thread.Sleep(ms);
			}
			catch (Exception) {
				return false;
			}
			return true;
		}

		internal static string ToUnicodeString(string str)
		{
			StringBuilder sb = new StringBuilder();

			foreach (char c in str) {
				sb.Append(@"\u" + ((int)c).ToString("X4"));
			}

			return sb.ToString();
		}

		internal static string FromUnicodeString(string unicode_escaped)
		{
			string sunescaped = unicode_escaped;
			Regex regex = new Regex(@"\\[uU]([0-9A-Fa-f]{4})");
			sunescaped = regex.Replace(sunescaped, match =>
				((char)Int32.Parse(match.Value.Substring(2), NumberStyles.HexNumber)).ToString());
			sunescaped = sunescaped.Replace("\\", "");

			return sunescaped;
		}

		internal static string CandidateToJson(Candidate candidate)
		{
			// Only ssid passes through JsonStringContent; every other field is inserted as its
			// string form, and all values are written as JSON strings.
			string strJson = @"{"
						   + "\"ssid\":\"" + PIPE_HELPER.JsonStringContent(candidate.ssid) + "\"" 
						   + ", \"bssid\":\"" + candidate.bssid + "\"" 
						   + ", \"channel\":\"" + candidate.channel + "\"" 
						   + ", \"band\":\"" + candidate.band + "\"" 
						   + ", \"auto\":\"" + candidate.auto + "\"" 
						   + ", \"cat\":\"" + candidate.cat + "\"" 
						   + ", \"class\":\"" + candidate.classStr + "\"" 
						   + ", \"channelwidths\":\"" + candidate.channelwidths + "\""
						   + ", \"load\":\"" + candidate.load + "\""
						   + ", \"lq\":\"" + candidate.lq + "\""
						   + ", \"security\":\"" + candidate.security + "\"" 
						   + ", \"score\":\"" + candidate.score + "\"" 
						   + ", \"mumimo\":\"" + candidate.mumimo + "\"" 
						   + ", \"scanned\":\"" + candidate.scanned + "\"" 
						   + ", \"corporate\":\"" + candidate.corporate + "\"" 
						   + ", \"coint\":\"" + candidate.coint + "\""
						   + @"}";
			return strJson;
		}

		// If candidates count exceeds 10k, treat as infinity (for now)..
		internal static string CandidatesToJson (List<Candidate> candidates, int limit = -1)
		{
			string strJson = "[";
			int n = 0;
			// Set after the first object is written, so a comma separator goes before each later
			// object only.
			bool first = false;
			foreach (Candidate candidate in candidates) {
				// A negative limit means no limit; with limit 2 and five candidates the result
				// holds two objects.
				if ((limit >= 0) && (n >= limit))
					break;

				if (first)
					strJson += ", ";

				strJson += CandidateToJson(candidate);

				first = true;
				++n;

				// The check runs after the increment, so at most 10001 objects are written.
				if (n > 10000)  // sanity
					break;
			}
			strJson += "]";
			return strJson;
		}

		private static void NotificationThreadFunc()
		{
			while (m_NotificationThreadRun == true) {
				// The flag is checked again so a stop requested while waiting is not followed by
				// another pipe wait.
				if (m_NotificationClient != null && m_NotificationThreadRun == true) {
                    try
                    {
                        PIPE_HELPER.HangOnNotificationPipe(-1, "");
                    }
                    catch (Exception e)
                    {
                        // Pipe exceptions are logged and the loop continues, retrying after the
                        // sleep.
                        DEBUG.DEBUG_OUT(102, "[MITARIX]NotificationThreadFunc: EXCEPTION - " + e.Message + ", m_NotificationThreadRun=" + m_NotificationThreadRun + "\n");
                    }
				}
				if (m_NotificationThreadRun == true) {
					try { Thread.Sleep(1000); } catch (ThreadInterruptedException) { }  // KillNotificationThread() interrupts it to EXIT.
				}
			}
		}
	}
}
