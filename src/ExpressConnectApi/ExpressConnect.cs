/*
 * Exposes a settings and status API over shared static helpers. Most reads come straight from
 * REGISTRY. Most writes are sent through PIPE_HELPER, and a false reply from it becomes an
 * exception. Most getters first check MAIN.UnauthorizedPipeAccess and throw "Unauthorized"; the
 * setters and a few calls skip that check. The ExpressConnect constructor must run before anything
 * else because it calls MAIN.Initialize. It then builds one APS object per Wi-Fi adapter slot, and
 * each APS carries its adapter's index and GUID into every per-adapter registry read and pipe
 * write.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.ServiceProcess;


namespace ExpressConnectApi
{
	/// <summary>
	/// Data contract for a JSON reply. The DataMember name maps the wire key "response" to the
	/// bssids property, while status and code keep their property names.
	/// </summary>
	[DataContract]
	class ResponseForGetBssidsForNetwork
	{
		[DataMember] public string status { get; set; }
		[DataMember] public int code { get; set; }
		[DataMember(Name = "response")] public string[] bssids { get; set; }
	}


	/// <summary>
	/// Data contract for a JSON reply carrying a status, a numeric code and the log text.
	/// </summary>
	[DataContract]
	class ApplicationLogResponse
	{
		[DataMember] public string status { get; set; }
		[DataMember] public int code { get; set; }
		[DataMember] public string log { get; set; }
	}



	public partial class ExpressConnect : global::ExpressConnectApi.IExpressConnect
	{
		private ILB _LB;
		/// <summary>
		/// Always has two slots. Slot 1 is null when fewer than two adapters were counted at
		/// construction, so callers must null-check APS[1].
		/// </summary>
		private IAPS[] _APS_array;
		/// <summary>
		/// Captured once in the constructor and used only to size the adapter slots.
		/// NumberWifiAdapters queries MAIN again, so the two can differ if adapters change, and the
		/// array is not rebuilt.
		/// </summary>
		private UInt64 NumWifiAdapters;

		/// <summary>
		/// The three arguments go to MAIN.Initialize unchanged. Initialization comes first so the
		/// adapter count and the APS objects below are read after MAIN is set up.
		/// </summary>
		public ExpressConnect(String t, String t2, Func<String,String> f)
		{
			MAIN.Initialize(t, t2, f);
			_LB = new LB();
			NumWifiAdapters = MAIN.GetNumWifiAdapters();
			// With 2 adapters the slots are APS(0) and APS(1). With 1 adapter, or even 0, slot 0
			// still gets APS(0) and slot 1 stays null.
			if(NumWifiAdapters > 1)
			{
				_APS_array = new IAPS[] { new APS(0), new APS(1) };
			}
			else
			{
				_APS_array = new IAPS[] { new APS(0), null };
			}
		}
		/// <summary>
		/// Runs whenever the garbage collector finalizes this object, on the finalizer thread.
		/// MAIN.Dispose therefore happens at an unpredictable time after the last reference is
		/// dropped.
		/// </summary>
		~ExpressConnect()
		{
			MAIN.Dispose();
		}
		/// <summary>
		/// Any arg other than 1 takes the arg == 0 path. DisconnectStrobe runs in both cases, after
		/// the optional signal-off messages.
		/// </summary>
		public void Bye(Int32 arg)
		{
			// arg == 0 .. just clean up and leave resources alone
			// arg == 1 .. also turn the strobe alert signal off
			if(arg == 1)
			{
				// failsafe to strobe alert signal off
				MAIN.CallStrobeClient(null);
				PIPE_HELPER.SendUINoDelay(0, "", false, false);
				// send to both adapters (non selective)
				MAIN.CallStrobeClient(null);
				PIPE_HELPER.SendUINoDelay(1, "", false, false);
			}
			// default for LB .. should always be turned off by UI process on exit
			MAIN.DisconnectStrobe();
		}
		/// <summary>
		/// The checks run in a fixed order. Unauthorized access throws, a missing install returns
		/// false without querying the service, and a failed status query is logged and also returns
		/// false. So false means not installed, not running, or unknown.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				if(REGISTRY.IsServiceInstalled() == false)
				{
					return false;
				}
				try
				{
					return MAIN.IsServiceRunning();
				}
				catch(System.Exception e)
				{
					DEBUG.DEBUG_OUT(102, "[KAPS]IsRunning: EXCEPTION - "+e.Message+"\n");
				}
				return false;
			}
		}

		/// <summary>
		/// Write-only. It forwards straight to MAIN with no unauthorized check.
		/// </summary>
		public String UpdateArt
		{
			set
			{
				MAIN.UpdateArt(value);
			}
		}

		/// <summary>
		/// Unlike most getters, this asks the service over the pipe instead of the registry. A
		/// failed request throws rather than returning the empty starting string.
		/// </summary>
		public String ApplicationLog
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				String messages = "";
				if(PIPE_HELPER.GetApplicationLog(ref messages))
				{
					return messages;
				}

				throw new System.Exception("E/S Connect Service Failure");
				
			}
		}
		public String SystemGuid
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.SystemGuid();
			}
		}
		public String ProfiledNetworksJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.ProfiledNetworksJson();
			}
		}
		public Boolean VPNFound
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetVPNFound();
			}
		}
		/// <summary>
		/// Re-reads the count on every call rather than returning the value cached by the
		/// constructor.
		/// </summary>
		public UInt64 NumberWifiAdapters
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.GetNumWifiAdapters();
			}
		}
		public UInt64 BootCounter
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.GetBootCounter();
			}
		}
		public UInt64 APScoreMaxDefault
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.APScoreMaxDefault();
			}
		}
		public UInt64 APScoreMaxDefault_AC
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.APScoreMaxDefault_AC();
			}
		}
		public UInt64 APScoreMaxDefault_Mid_AC
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.APScoreMaxDefault_Mid_AC();
			}
		}
		public UInt64 APScoreMaxDefault_Low_AC
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.APScoreMaxDefault_Low_AC();
			}
		}

		/// <summary>
		/// Reads and writes take different routes. The getter reads REGISTRY directly, while the
		/// setter asks the service over PIPE_HELPER and turns a false reply into an exception. The
		/// setter does no unauthorized check. The same pattern repeats for the other numeric
		/// settings below.
		/// </summary>
		public UInt64 RalveZaMode
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetRalveZa();
			}
			set
			{
				if(PIPE_HELPER.SetRalveZa(value) == false)
				{
					throw new System.Exception("E/S Connect Service Failure");
				}
			}
		}
		public UInt64 IgnoreVPN
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetIgnoreVPN();
			}
			set
			{
				if(PIPE_HELPER.SetIgnoreVPN(value) == false)
				{
					throw new System.Exception("E/S Connect Service Failure");
				}
			}
		}
		public UInt64 IDET
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetIDET();
			}
			set
			{
				if(PIPE_HELPER.SetIDET(value) == false)
				{
					throw new System.Exception("E/S Connect Service Failure");
				}
			}
		}
		public UInt64 ScoreDiffPercentage
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.ScoreDiffPercentage();
			}
			set
			{
				if(PIPE_HELPER.ScoreDiffPercentage(value) == false)
				{
					throw new System.Exception("E/S Connect Service Failure");
				}
			}
		}

		public UInt64 ServiceEnable
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetServiceEnable();
			}
			set
			{
				if(PIPE_HELPER.SetServiceEnable(value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		/// <summary>
		/// Only a stored value of exactly 1 reads as true. Any other value, for example 2, reads as
		/// false. The setter writes 1 or 0.
		/// </summary>
		public Boolean RoamingEnable
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				if(1 == REGISTRY.GetRoamingEnable())
				{
					return true;
				}
				return false;
			}
			set
			{
				if(PIPE_HELPER.SetRoamingEnable((value == true) ? 1ul : 0ul) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		/// <summary>
		/// Same mapping as RoamingEnable: 1 reads as true, anything else as false, and the setter
		/// writes 1 or 0.
		/// </summary>
		public Boolean DBWMEnable
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				if(1 == REGISTRY.GetDBWMEnable())
				{
					return true;
				}
				return false;
			}
			set
			{
				if(PIPE_HELPER.SetDBWMEnable((value == true) ? 1ul : 0ul) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public UInt64 RTAudioModeMbps
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetRTAudioModeMbps();
			}
			set
			{
				if(PIPE_HELPER.SetRTAudioModeMbps(value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		/// <summary>
		/// The on value here is 2, not 1. Writing true stores 2 and false stores 0, so a stored 1
		/// reads back as false.
		/// </summary>
		public Boolean RTAudioMode
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				if(REGISTRY.GetRTAudioMode() == 2)
				{
					return true;
				}
				return false;
			}
			set
			{
				if(PIPE_HELPER.SetRTAudioMode((value == true) ? 2ul : 0ul) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}


		public UInt64 DBWMProbeMonthBudgetMB
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetDBWMProbeMonthBudgetMB();
			}
			set
			{
				if(PIPE_HELPER.SetDBWMProbeMonthBudgetMB(value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}

		/// <summary>
		/// No unauthorized check. The text comes back through the ref argument of the pipe call,
		/// and a false reply throws instead of returning the empty default.
		/// </summary>
		public String Diag1(Int32 mode)
		{
			String response = "";
			if(PIPE_HELPER.Diag1(0, ref response) == false)
			{
				throw new System.Exception("E/S Service Failure");
			}
			return response;
		}

		/// <summary>
		/// Backed by the CacheDW registry accessors rather than accessors named after the property.
		/// </summary>
		public UInt64 TelemetryConnectionsCSVFileSizeMB
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetCacheDW();
			}
			set
			{
				if(PIPE_HELPER.SetCacheDW(value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public UInt64 POSTMode
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetPOSTMode();
			}
			set
			{
				if(PIPE_HELPER.SetPOSTMode(value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}

		/// <summary>
		/// Read-only. There is no setter on this API.
		/// </summary>
		public UInt64 EnablePilot
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetEnablePilot();
			}
		}

		/// <summary>
		/// Read-and-clear. A nonzero value is returned and a reset to 0 is requested through the
		/// pipe, so the next read returns 0. The reset's result isn't checked, so if it fails the
		/// same value can come back again. A stored 0 causes no pipe call.
		/// </summary>
		public UInt64 Survey1
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				UInt64 value = REGISTRY.GetSurvey1();
				if(value!=0)
				{
					PIPE_HELPER.SetSurvey1(0);
				}
				return value;
			}
		}
		/// <summary>
		/// Same read-and-clear rule as Survey1.
		/// </summary>
		public UInt64 Survey2
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				UInt64 value = REGISTRY.GetSurvey2();
				if(value!=0)
				{
					PIPE_HELPER.SetSurvey2(0);
				}
				return value;
			}
		}
		/// <summary>
		/// Same read-and-clear rule as Survey1.
		/// </summary>
		public UInt64 Survey3
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				UInt64 value = REGISTRY.GetSurvey3();
				if(value!=0)
				{
					PIPE_HELPER.SetSurvey3(0);
				}
				return value;
			}
		}

		public UInt64 InstallTime
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetInstallTime();
			}
		}


		/// <summary>
		/// Builds a new list on each call from the "AllowListCSV" registry entry, so callers can
		/// change it without touching stored data.
		/// </summary>
		public System.Collections.Generic.List<string> NetAllowList
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
				REGISTRY.GetRegistryNetAllowDenyList("AllowListCSV", ref list);
				return list;
			}
		}

		/// <summary>
		/// Builds a JSON array of quoted names by string concatenation. For example, the entries a
		/// and b give ["a", "b"], and an empty list gives [].
		/// </summary>
		public String NetAllowListJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				System.Collections.Generic.List<string> allow_list_csv = NetAllowList;
				String json = "[";
				Int32 cnt = 0;
				// Set after the first item, so the ", " separator goes before every later item but
				// never before the first.
				bool first = false;
				foreach(String profile_name in allow_list_csv)
				{
					if(first) json += ", ";
					json += "\""+profile_name+"\"";
					first = true;
					// cnt counts items already written, and the loop breaks once it passes 10000.
					// That caps the output at 10001 names.
					if(++cnt > 10000) break;
				}
				json += "]";
				return json;
			}
		}

		public System.Collections.Generic.List<string> NetDenyList
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
				REGISTRY.GetRegistryNetAllowDenyList("DenyListCSV", ref list);
				return list;
			}
		}

		/// <summary>
		/// Same construction and 10001-name cap as NetAllowListJson, over the "DenyListCSV" entry.
		/// </summary>
		public String NetDenyListJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				System.Collections.Generic.List<string> deny_list_csv = NetDenyList;
				String json = "[";
				Int32 cnt = 0;
				bool first = false;
				foreach(String profile_name in deny_list_csv)
				{
					if(first) json += ", ";
					json += "\""+profile_name+"\"";
					first = true;
					if(++cnt > 10000) break;
				}
				json += "]";
				return json;
			}
		}


		/// <summary>
		/// Merges two registry memo lists by position. The first list holds a timestamp at [0], the
		/// switched-AP count at [1] and the switched-network count at [2]. The second list holds a
		/// timestamp at [0], then the voice, prioritized and traffic-shaped counts at [1] to [3]. A
		/// missing position leaves its count at 0.
		/// </summary>
		public String TelemtrySummaryStatsJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				// Only replaced after serialization succeeds. Any exception, such as UInt32.Parse
				// meeting non-numeric or negative text, returns "{}" rather than partly filled
				// stats.
				String telemetry_summary_json = "{}";
				// presume everything is ok, if problems occur ... return what we have so far
				try
				{
				System.Collections.Generic.List<string> for_kaps = new System.Collections.Generic.List<string>();
				REGISTRY.GetRegistryKAPSTelemetryMemoCsv(ref for_kaps);
				
				System.Collections.Generic.List<string> for_dbwm = new System.Collections.Generic.List<string>();
				REGISTRY.GetRegistryDBWMTelemetryMemoCsv(ref for_dbwm);
				
				TelemtrySummaryStats stats = new TelemtrySummaryStats();

				stats.Timestamp = DateTime.UtcNow.ToString("o");  // <-- ISO 8601 standard format (never gets localized)
				stats.NumberOfTimes_VoiceModeWithData = 0u;
				stats.NumberOfTimes_PrioritizedData = 0u;
				stats.NumberOfTimes_TrafficShapedData = 0u;
				stats.NumberOfTimes_SwitchedToBetterAP = 0u;
				stats.NumberOfTimes_SwitchedToBetterNetwork = 0u;
				if(for_kaps.Count > 0)
				{
					// A timestamp from the first list replaces the current-time default.
					stats.Timestamp = for_kaps[0];
				}
				if(for_dbwm.Count > 0)
				{
					// The second list's timestamp wins if the current one is empty or sorts after
					// it in a culture-sensitive string comparison. So the smaller string is kept,
					// and when the first list is empty the current UTC time competes directly with
					// it.
					if( (stats.Timestamp.Length==0) || (stats.Timestamp.CompareTo(for_dbwm[0]) > 0))
					{
						stats.Timestamp = for_dbwm[0];
					}
				}

				// populate the remainders
				if(for_dbwm.Count > 1)
				{
					stats.NumberOfTimes_VoiceModeWithData = UInt32.Parse(for_dbwm[1]);
				}
				if(for_dbwm.Count > 2)
				{
					stats.NumberOfTimes_PrioritizedData = UInt32.Parse(for_dbwm[2]);
				}
				if(for_dbwm.Count > 3)
				{
					stats.NumberOfTimes_TrafficShapedData = UInt32.Parse(for_dbwm[3]);
				}
				if(for_kaps.Count > 1)
				{
					stats.NumberOfTimes_SwitchedToBetterAP = UInt32.Parse(for_kaps[1]);
				}
				if(for_kaps.Count > 2)
				{
					stats.NumberOfTimes_SwitchedToBetterNetwork = UInt32.Parse(for_kaps[2]);
				}
				// serialize the TelemetrySummaryStats object to JSON
				DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(TelemtrySummaryStats));
				MemoryStream memoryStream = new MemoryStream();
				ser.WriteObject(memoryStream, stats);
				// Rewinds the stream after writing. Without this, ReadToEnd starts at the end and
				// returns an empty string.
				memoryStream.Position = 0;
				StreamReader sr = new StreamReader(memoryStream);
				String returnThis =  sr.ReadToEnd();  
				// Closing the reader also closes the MemoryStream it wraps.
				sr.Close();
				telemetry_summary_json = returnThis;
				}
				catch(System.Exception e)
				{
					DEBUG.DEBUG_OUT(10, "[KAPS]TelemtrySummaryStatsJson: EXCEPTION - "+e.Message+"\n");
				}
				return telemetry_summary_json;
			}
		}


		/// <summary>
		/// Gets MAIN's escaped form, serializes it as a JSON string literal, then trims whitespace
		/// and the surrounding quote characters to return the literal's contents. The JSON
		/// serializer escapes backslashes, so any backslash in MAIN's output comes back doubled.
		/// </summary>
		public String ToUnicodeString(String str)
		{
			String unicode_escaped = MAIN.ToUnicodeString(str);
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(String));
			MemoryStream memoryStream = new MemoryStream();
			ser.WriteObject(memoryStream, unicode_escaped);
			memoryStream.Position = 0;
			StreamReader sr = new StreamReader(memoryStream);
			String json =  sr.ReadToEnd();  
			sr.Close();
			// Trim with a quote character removes every leading and trailing quote, not just one
			// from each end.
			return json.Trim().Trim(new char[] { '"' });
		}
		/// <summary>
		/// Passes the text to MAIN unchanged, with no unauthorized check or JSON handling.
		/// </summary>
		public String FromUnicodeString(String unicode_escaped)
		{
			return MAIN.FromUnicodeString(unicode_escaped);
		}
		/// <summary>
		/// A non-null client is stored and the notification thread is started. Null runs a shutdown
		/// sequence: stop the thread with false, clear the strobe client, send an empty UI message
		/// for adapter 0, wait 100 ms so that message gets through, stop the thread with true, then
		/// clear and send once more.
		/// </summary>
		public IExpressConnectNotifyClient NotificationClient { set
		{
			MAIN.m_NotificationClient = value;
			if(MAIN.m_NotificationClient != null)
			{
				MAIN.StartNotificationThread();
			}
			else
			{
				MAIN.KillNotificationThread(false);
				MAIN.CallStrobeClient(null);
				PIPE_HELPER.SendUINoDelay(0, "", false, false);
				// sleep for a little while to make sure last STROBE came through
				System.Threading.Thread.Sleep(100); // sleep a tenth of a second .. to make sure alert is OFF
				MAIN.KillNotificationThread(true);
				// failsafe to strobe alert signal off
				MAIN.CallStrobeClient(null);
				PIPE_HELPER.SendUINoDelay(0, "", false, false);
			}
		} }
		/// <summary>
		/// Returns the same array instance every time, not a copy, with no unauthorized check. Slot
		/// 1 may be null.
		/// </summary>
		public IAPS[] APS
		{
			get
			{
				return _APS_array;
			}
		}
		/// <summary>
		/// Returns the object created in the constructor, with no unauthorized check.
		/// </summary>
		public ILB LB
		{
			get
			{
				return _LB;
			}
		}
	}




	/// <summary>
	/// A view of one adapter slot. Reads look up registry data by the adapter GUID, and writes pass
	/// both the slot index and the GUID to PIPE_HELPER. The GUIDs are resolved once, in the
	/// constructor.
	/// </summary>
	class APS : IAPS
	{
		/// <summary>
		/// Slot number given to the constructor, 0 or 1 as created by ExpressConnect. The -1
		/// initializer is overwritten immediately.
		/// </summary>
		private Int32 _index = -1;
		private String _guid = "";
		/// <summary>
		/// GUIDs of both slots, fetched even when this object is one of them. The allow and deny
		/// list readers use the slot 0 GUID.
		/// </summary>
		private String _guid_0 = "";
		private String _guid_1 = "";
		public APS(Int32 index)
		{
			_index = index;
			// Looked up only here, so an object built before adapters change keeps the GUID it saw
			// at construction.
			REGISTRY.GetAdapterGuidForIndex(_index, ref _guid);
			REGISTRY.GetAdapterGuidForIndex(0, ref _guid_0);
			REGISTRY.GetAdapterGuidForIndex(1, ref _guid_1);
		}
		/// <summary>
		/// Per-adapter switch taking a GUID, separate from the numeric ExpressConnect.ServiceEnable
		/// setting.
		/// </summary>
		public Boolean Enabled
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsServiceEnabled(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetServiceEnable(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public String AdapterGuid
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAdapterGuid(_guid);
			}
		}
		public String AdapterName
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAdapterName(_guid);
			}
		}
		public String AdapterDescription
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAdapterDescription(_guid);
			}
		}
		public String AdapterMac
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAdapterMac(_guid);
			}
		}
		public String AdapterHighestPHYClass
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAdapterHighestPHYClass(_guid);
			}
		}
		public Boolean AdapterEnabled
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsAdapterEnabled(_guid);
			}
		}
		public Boolean RadioEnabled
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsRadioEnabled(_guid);
			}
		}
		public Boolean VPNInhibited
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsVPNInhibited(_guid);
			}
		}
		public Boolean AirplaneModeInhibited
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsAirplaneModeInhibited(_guid);
			}
		}
		public Boolean PreferPrivateEnabled
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsPreferPrivateEnabled(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetPreferPrivateNetwork(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public Boolean LatchToPrivateEnabled
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsLatchToPrivateEnabled(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetLatchToPrivateNetwork(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public Boolean ForceAutoConnectEnabled
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.IsForceAutoConnectEnabled(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetForceAutoConnect(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		/// <summary>
		/// The setter sends the enum's numeric value as UInt64, so PassiveModeState's underlying
		/// numbers are what the service receives.
		/// </summary>
		public PassiveModeState PassiveMode
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetPassiveModeState(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetPassiveModeUlong(_index, _guid, (UInt64)value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public UInt64 ScanInterval
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetScanInterval(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetScanInterval(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public UInt64 LQCThreshold
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetLQCThreshold(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetLQCThreshold(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public UInt64 ScoreThreshold
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAPScoreThreshold(_guid);
			}
			set
			{
				if(PIPE_HELPER.SetAPScoreThreshold(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		/// <summary>
		/// Getter and setter work on a whole parameter set for this adapter.
		/// DefaultScoreConfiguration gives the non-adapter-specific defaults.
		/// </summary>
		public ScoreConfigParameterSet ScoreConfiguration
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetScoreCfgFromRegistry(_guid);
			}
			set
			{
				if(PIPE_HELPER.SaveScoreCfgToRegistry(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public ScoreConfigParameterSet DefaultScoreConfiguration
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetDefaultScoreValues();
			}
		}
		public String StatusMessage
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetStatusMessage(_guid);
			}
		}
		public String CurrentNetwork
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetCurrentNetwork(_guid);
			}
		}
		public String CurrentNetworkSsid
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetCurrentSsid(_guid);
			}
		}
		public String CurrentNetworkBssid
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetCurrentBssid(_guid);
			}
		}
		public UInt64 ConnectedLinkRateTX
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetConnectedLinkRateTX(_guid);
			}
		}
		public UInt64 ConnectedLinkRateRX
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetConnectedLinkRateRX(_guid);
			}
		}
		public String CurrentConnectStatus
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetCurrentConnectStatus(_guid);
			}
		}
		public String SuggestedNetwork
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetSuggestedNetwork(_guid);
			}
		}
		public String SuggestedNetworkSSID
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetSuggestedNetworkSSID(_guid);
			}
		}
		public String SuggestedNetworkBSSID
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetSuggestedNetworkBSSID(_guid);
			}
		}
		public String SuggestedNetworkReason
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetSuggestedNetworkReason(_guid);
			}
		}
		/// <summary>
		/// Write-only. The accept flag goes to the service for this adapter, and a false reply
		/// throws.
		/// </summary>
		public Boolean AcceptAPSuggestion
		{
			set
			{
				if(PIPE_HELPER.SetAcceptAPSuggestion(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}
		public String ProfiledNetworksInRangeJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetProfiledNetworksInRangeJsonString(_guid);
			}
		}
		/// <summary>
		/// Records this adapter as MAIN's selected index and GUID before polling. With two
		/// adapters, whichever list was read last decides the selection held in MAIN.
		/// </summary>
		public System.Collections.Generic.List<Candidate> CandidatesList
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				MAIN.SelectedIndex = _index;
				MAIN.SelectedGuid = _guid;
				List<Candidate> list = new List<Candidate>();
				REGISTRY.PollRegistryForAPCandidates(_guid, ref list);
				return list;
			}
		}

		/// <summary>
		/// Goes through CandidatesList, so it also changes MAIN's selected adapter.
		/// </summary>
		public String CandidatesListJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.CandidatesToJson(CandidatesList, -1);
			}
		}	
		/// <summary>
		/// Same selection side effect as CandidatesList, but polls for candidates without a
		/// profile.
		/// </summary>
		public System.Collections.Generic.List<Candidate> NoProfileCandidatesList
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				MAIN.SelectedIndex = _index;
				MAIN.SelectedGuid = _guid;
				List<Candidate> list = new System.Collections.Generic.List<Candidate>();
				REGISTRY.PollRegistryForAPNONCandidates(_guid, ref list);
				return list;
			}
		}

		public String NoProfileCandidatesListJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return MAIN.CandidatesToJson(NoProfileCandidatesList, -1);
			}
		}	
		public System.Collections.Generic.List<DenylistEntry> Denylist
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetDenylistFromRegistry(_guid_0);
			}
			set
			{
				if(PIPE_HELPER.SaveDenylistToRegistry(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}

		/// <summary>
		/// The getter returns the stored JSON decoded through MAIN.FromUnicodeString, or "[]" when
		/// the registry read reports failure.
		/// </summary>
		public String DenylistJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				String uni = "";
				if(REGISTRY.GetRegistryDenylistJson(_guid_0, ref uni))
				{
					return MAIN.FromUnicodeString(uni);
				}
				else
				{
					return "[]";
				}
			}
			set
			{
				// The text is parsed first. If the parse yields null, nothing is saved and no
				// exception is raised.
				string[][] stringarray_array = REGISTRY.ConvertStringtoArrayOfArrayInternal(value);
				if(stringarray_array != null)
				{
					if(value.Contains("\\u"))
					{
						if(PIPE_HELPER.SaveDenylistToRegistryInternal(_index, _guid, value) == false)
						{
							throw new System.Exception("E/S Service Failure");
						}
					}
					else
					{
						if(PIPE_HELPER.SaveDenylistToRegistryInternal(_index, _guid, stringarray_array) == false)
						{
							throw new System.Exception("E/S Service Failure");
						}
					}
				}
			}
		}

		public System.Collections.Generic.List<AllowlistEntry> Allowlist
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				return REGISTRY.GetAllowlistFromRegistry(_guid_0);
			}
			set
			{
				if(PIPE_HELPER.SaveAllowlistToRegistry(_index, _guid, value) == false)
				{
					throw new System.Exception("E/S Service Failure");
				}
			}
		}

		/// <summary>
		/// Same behavior as DenylistJson: "[]" on a failed read, decoded text otherwise, a silent
		/// no-op on unparsable input, and raw text sent only when a literal backslash-u is present.
		/// </summary>
		public String AllowlistJson
		{
			get
			{
				if(MAIN.UnauthorizedPipeAccess)
				{
					throw new System.Exception("Unauthorized");
				}
				String uni = "";
				if(REGISTRY.GetRegistryAllowlistJson(_guid_0, ref uni))
				{
					return MAIN.FromUnicodeString(uni);
				}
				else
				{
					return "[]";
				}
			}
			set
			{
				string[][] stringarray_array = REGISTRY.ConvertStringtoArrayOfArrayInternal(value);
				if(stringarray_array != null)
				{
					if(value.Contains("\\u"))
					{
						if(PIPE_HELPER.SaveAllowlistToRegistryInternal(_index, _guid, value) == false)
						{
							throw new System.Exception("E/S Service Failure");
						}
					}
					else
					{
						if(PIPE_HELPER.SaveAllowlistToRegistryInternal(_index, _guid, stringarray_array) == false)
						{
							throw new System.Exception("E/S Service Failure");
						}
					}
				}
			}
		}


		/// <summary>
		/// No unauthorized check. The list comes directly from the pipe helper for this adapter.
		/// </summary>
		public System.Collections.Generic.List<string> GetBssidsForNetwork(String ssid)
		{
			return PIPE_HELPER.GetBssidsForNetwork(_index, _guid, ssid);
		}
		
		/// <summary>
		/// The return code decides the result: 0 returns true, a negative code throws, and any
		/// positive code returns false.
		/// </summary>
		public Boolean DeleteProfile(String ssid)
		{
			int rc = PIPE_HELPER.DeleteProfile(_index, _guid, ssid);
			if(rc == 0)
			{
				return true;
			}
			else if(rc < 0)
			{
				throw new System.Exception("E/S Service Failure");
			}
			return false;
		}

		/// <summary>
		/// Same code mapping as DeleteProfile, without reporting which positive code occurred.
		/// </summary>
		public Boolean ConnectAP(String ssid, String bssid, String profile_xml, Boolean save_profile)
		{
			int rc = PIPE_HELPER.ConnectToAP(_index, _guid, ssid, bssid, profile_xml, save_profile);
			if(rc == 0)
			{
				return true;
			}
			else if(rc < 0)
			{
				throw new System.Exception("E/S Service Failure");
			}
			return false;
		}

		/// <summary>
		/// Sets reason to "none" first, so success leaves "none". Because reason is passed by ref,
		/// the caller's variable already holds "service error" when the exception for a negative
		/// code is thrown.
		/// </summary>
		public Boolean ConnectAP(ref String reason, String ssid, String bssid, String profile_xml, Boolean save_profile)
		{
			reason = "none";
			int rc = PIPE_HELPER.ConnectToAP(_index, _guid, ssid, bssid, profile_xml, save_profile);
			if(rc == 0)
			{
				return true;
			}
			else if(rc < 0)
			{
				reason = "service error";
				throw new System.Exception("E/S Service Failure");
			}
			// Maps the positive refusal codes to reason text. For example, code 3 gives "radio
			// disabled" and returns false. Code 1 and any code above 5 give "unknown".
			switch(rc)
			{
				case 2: reason = "vpn"; break;
				case 3: reason = "radio disabled"; break;
				case 4: reason = "airplane mode"; break;
				case 5: reason = "adapter disabled"; break;
				default: reason = "unknown"; break;
			}
			return false;
		}
	}
}
