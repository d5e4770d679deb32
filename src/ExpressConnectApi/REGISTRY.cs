/*
 * Reads settings and status values that another service keeps under HKEY_LOCAL_MACHINE and returns
 * them as numbers, strings, flags, lists or deserialized objects. A few core readers each open one
 * key: the service entry, the ExpressConnect subkey, the ECDBM subkey, or a per-adapter GUID
 * subkey beneath ExpressConnect. Each reads one named value, writes it to a ref argument only on
 * success, returns a bool and logs both hits and exceptions. Every other method sits on top of
 * those readers: ref wrappers fix a value name, value-returning wrappers seed a default, Is...
 * methods first require the ExpressConnect key and map nonzero to true, and list and JSON methods
 * split or deserialize string values. Nothing is cached, so every call reopens the registry and
 * sees the values as they are at that moment.
 */
using System.Runtime.Serialization.Json;
using System.IO;
using System;
using System.ServiceProcess;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Text;

namespace ExpressConnectApi
{
    /// <summary>
    /// Has no instance state: every member is static, and each reader opens and closes its own key
    /// on every call, so callers need no setup and no call order.
    /// </summary>
    internal class REGISTRY
    { 
        #region KAPS Registry Interface*************************************************************************************
        /// <summary>
        /// Subkey name directly under HKLM\Software; both the ExpressConnect key and the ECDBM key
        /// are opened beneath it.
        /// </summary>
        private const string app_swkey = "CalviVel";
        private const string app_subkey = "ExpressConnect";
        /// <summary>
        /// Service entry name under HKLM\System\CurrentControlSet\Services; only
        /// GetKNSScoreDifferentialPct reads it.
        /// </summary>
        private const string kns_svckey = "PrivoTia";
        /// <summary>
        /// Second subkey under app_swkey, read by the DBWM readers;
        /// GetRegistryDBWMProbeMonthBudgetMB falls back to it when the ExpressConnect key lacks the
        /// value.
        /// </summary>
        private const string dbwm_subkey = "ECDBM";
       
        /// <summary>
        /// Get the 'ScoreDiffPct' value from the network service key (HKLM\System\CurrentControlSet\Services\...).
        /// </summary>
        internal static bool GetKNSScoreDifferentialPct(ref ulong result)
        {
            // Declared outside the try so the catch can include the key path in its log text and
            // the trailing close can reach it.
            RegistryKey rKey = null;
            try
            {
                // Each OpenSubKey returns null for an absent key. A missing intermediate key makes
                // the next call in the chain throw NullReferenceException, which the catch logs
                // before false is returned. Only a missing final key reaches the null check below.
                rKey = Registry.LocalMachine.OpenSubKey("System").OpenSubKey(@"CurrentControlSet").OpenSubKey("Services").OpenSubKey(kns_svckey);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue("ScoreDiffPct");
                    if (tempObj != null)
                    {
                        // Convert.ToInt32 accepts a DWORD or a numeric string, e.g. a DWORD 15 or
                        // the text "15" both give 15. Text that is not a number throws into the
                        // catch before result is assigned, so the caller's value survives a failed
                        // read.
                        result = (ulong)Convert.ToInt32(tempObj);
                        // Closed here because this early return skips the close at the end of the
                        // method.
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetKNSScoreDifferentialPct: EXCEPTION {0} - failed to get 'ScoreDiffPct' under key: {1}", e.Message, rKey.ToString());
                else
                    logmessage = String.Format("GetKNSScoreDifferentialPct: EXCEPTION {0} - failed to get 'ScoreDiffPct'", e.Message);
                
                // The timestamp uses the 12-hour clock with an AM/PM marker and milliseconds, e.g.
                // "[03:07:09.045 PM] ".
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[XT]" + logmessage + "\n");
            }
            // Reached when the key or value is absent, or after an exception. In each of these
            // cases result is left exactly as the caller passed it.
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Check if LbCoSvc service is installed.
        /// </summary>
        internal static bool IsLbCoSvcInstalled()
        {
            //check if LBCoSvc service is installed
            RegistryKey rKey = null;
            try
            {
                // Reads the service control entry for LbCoSvc. If that entry is absent, rKey is
                // null, both checks are skipped, and the method returns false.
                rKey = Registry.LocalMachine.OpenSubKey("System").OpenSubKey(@"CurrentControlSet").OpenSubKey("Services").OpenSubKey("LbCoSvc");
                if (rKey != null)
                {
                    // Windows adds DeleteFlag to a service key that is marked for deletion. Its
                    // presence therefore counts as not installed, whatever ImagePath holds.
                    object tempObj = rKey.GetValue("DeleteFlag");
                    if (tempObj != null)
                    {
                        string logmessage = String.Format("IsLbCoSvcInstalled: Found 'DeleteFlag' under key: {0}", rKey.ToString());
                        Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return false;
                    }
                    //get service path to svc exe
                    tempObj = rKey.GetValue("ImagePath");
                    // Only the existence of ImagePath decides the result; the path itself is only
                    // logged.
                    if (tempObj != null)
                    {
                        string servicepath = Convert.ToString(tempObj);
                        string logmessage = String.Format("IsLbCoSvcInstalled: Get 'ImagePath' ({0}), under key: {1}", servicepath, rKey.ToString());
                        Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                    else
                    {
                        // A key without ImagePath falls through to the close and the false return
                        // below.
                        string logmessage = String.Format("IsLbCoSvcInstalled: Failed to find 'ImagePath' under key: {0}", rKey.ToString());
                        Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("IsLbCoSvcInstalled: EXCEPTION {0} - failed to get 'LbCoSvc' under key: {1}", e.Message, rKey.ToString());
                else
                    logmessage = String.Format("IsLbCoSvcInstalled: EXCEPTION {0} - failed to get 'LbCoSvc'", e.Message);
                
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[XT]" + logmessage + "\n");
            }
            // Only reached on the failure paths; both success and DeleteFlag paths close and
            // return earlier.
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Check if the KAPS registry key (HKLM\Software\...\ExpressConnect) was created. 
        /// It is possible that KAPS service failed to start or missing KAPS driver, if KAPS reg key missing or KAPS service stopped.
        /// </summary>
        internal static bool KAPS_ApplicationKeyExists()
        {
            RegistryKey rKey = null;
            try
            {
                // Tests existence only and reads no value. A missing app_swkey key throws on the
                // next OpenSubKey and is logged, while a missing ExpressConnect leaf just yields
                // null.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(app_subkey);
                if (rKey != null)
                {
                    rKey.Close();
                    return true;
                }
                else
                {
                    // No close is needed because rKey is null on this path.
                    return false;
                }
            }
            catch (System.Exception e)
            {
                string logmessage = String.Format("KAPS_ApplicationKeyExists: EXCEPTION {0}", e.Message);
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            // Only reachable after an exception, since both branches of the try return.
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Get a named DWORD value from the Legacy App registry key HKLM\Software\...\ECDBM
        /// </summary>
        internal static bool GetRegistryDBWMDWORD(string ValueName, ref ulong result)
        {
            RegistryKey rKey = null;
            try
            {
                // Same lookup as GetRegistryKAPSDWORD, but under the ECDBM subkey instead of
                // ExpressConnect.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(dbwm_subkey);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue(ValueName);
                    if (tempObj != null)
                    {
                        // The log line shows the converted number, e.g. "Get
                        // 'DBWMProbeMonthBudgetMB' (500), under key: ..." for a stored DWORD 500.
                        result = (ulong)Convert.ToInt32(tempObj);
                        string logmessage = String.Format("GetRegistryDBWMDWORD: Get '{0}' ({1}), under key: {2}", ValueName, result, rKey.ToString());
                        Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetRegistryDBWMDWORD: EXCEPTION {0} - failed to get '{1}' under key: {2}", e.Message, ValueName, rKey.ToString());
                else
                    logmessage = String.Format("GetRegistryDBWMDWORD: EXCEPTION {0} - failed to get '{1}'", e.Message, ValueName);
                
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Get a named DWORD value from the KAPS registry key HKLM\Software\...\ExpressConnect
        /// </summary>
        internal static bool GetRegistryKAPSDWORD(string ValueName, ref ulong result)
        {
            RegistryKey rKey = null;
            try
            {
                // Shared reader behind every global DWORD setting in the ExpressConnect key. An
                // absent name leaves result untouched and returns false, which lets wrappers seed
                // result with their default before calling.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(app_subkey);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue(ValueName);
                    if (tempObj != null)
                    {
                        // Goes through int conversion, so a DWORD 15 gives 15, a string value "15"
                        // is parsed to 15, and non-numeric text throws into the catch with result
                        // unchanged.
                        result = (ulong)Convert.ToInt32(tempObj);
                        // The log tag reads GetRegistryDWORD, the same tag the per-GUID reader
                        // uses, so lines from the two readers can only be told apart by the key
                        // path.
                        string logmessage = String.Format("GetRegistryDWORD: Get '{0}' ({1}), under key: {2}", ValueName, result, rKey.ToString());
                        Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetRegistryDWORD: EXCEPTION {0} - failed to get '{1}' under key: {2}", e.Message, ValueName, rKey.ToString());
                else
                    logmessage = String.Format("GetRegistryDWORD: EXCEPTION {0} - failed to get '{1}'", e.Message, ValueName);
                
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Get a named string value from the KAPS registry key HKLM\Software\...\ExpressConnect
        /// </summary>
        internal static bool GetRegistryKAPSStringValue(string ValueName, ref string result)
        {
            RegistryKey rKey = null;
            try
            {
                // Shared reader behind every global string setting; it follows the same success
                // and failure rules as the DWORD reader.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(app_subkey);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue(ValueName);
                    if (tempObj != null)
                    {
                        // This is a direct cast, not a conversion. A DWORD or multi-string value
                        // throws InvalidCastException, which is logged and returns false, so this
                        // reader succeeds only on string-typed values.
                        result = (string)tempObj;
                        // The full string goes into the log, so long JSON or list values appear
                        // there in full.
                        string logmessage = String.Format("GetRegistryKAPSStringValue: Get {0} ({1}), under key: {2}", ValueName, result, rKey.ToString());
                        Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetRegistryKAPSStringValue: EXCEPTION {0} - failed to get {1} under key: {2}", e.Message, ValueName, rKey.ToString());
                else
                    logmessage = String.Format("GetRegistryKAPSStringValue: EXCEPTION {0} - failed to get {1}", e.Message, ValueName);
                 
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            if (rKey != null)
                rKey.Close();
            return false;
        }


        /// <summary>
        /// Get a named string value from the Legacy App registry key HKLM\Software\...\ECDBM
        /// </summary>
        internal static bool GetRegistryDBWMStringValue(string ValueName, ref string result)
        {
            RegistryKey rKey = null;
            try
            {
                // String counterpart of GetRegistryDBWMDWORD; it reads from ECDBM with the same
                // cast and failure rules as the ExpressConnect string reader.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(dbwm_subkey);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue(ValueName);
                    if (tempObj != null)
                    {
                        // The cast throws on non-string values, which the catch turns into a false
                        // return.
                        result = (string)tempObj;
                        string logmessage = String.Format("GetRegistryDBWMStringValue: Get {0} ({1}), under key: {2}", ValueName, result, rKey.ToString());
                        Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetRegistryDBWMStringValue: EXCEPTION {0} - failed to get {1} under key: {2}", e.Message, ValueName, rKey.ToString());
                else
                    logmessage = String.Format("GetRegistryDBWMStringValue: EXCEPTION {0} - failed to get {1}", e.Message, ValueName);
                
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Get a GUID-specific named DWORD value from the KAPS registry key HKLM\Software\...\ExpressConnect
        /// </summary>
        internal static bool GetRegistryKAPSDWORD_PERGUID(string guidstr, string ValueName, ref ulong result)
        {
            RegistryKey rKey = null;
            try
            {
                // Adds the adapter GUID string as one more subkey level, so each adapter keeps its
                // own set of values. A guidstr with no matching subkey gives null and false. A
                // null guidstr makes OpenSubKey throw ArgumentNullException, which the catch logs.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(app_subkey).OpenSubKey(guidstr);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue(ValueName);
                    if (tempObj != null)
                    {
                        // Converted through int as in the global reader; result is written only
                        // after the conversion succeeds.
                        result = (ulong)Convert.ToInt32(tempObj);
                        string logmessage = String.Format("GetRegistryDWORD: Get '{0}' ({1}), under key: {2}", ValueName, result, rKey.ToString());
                        Logger.Instance.Log("[" + DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetRegistryDWORD: EXCEPTION {0} - failed to get '{1}' under key: {2}", e.Message, ValueName, rKey.ToString());
                else
                    logmessage = String.Format("GetRegistryDWORD: EXCEPTION {0} - failed to get '{1}'", e.Message, ValueName);
                
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            if (rKey != null)
                rKey.Close();
            return false;
        }

        /// <summary>
        /// Get a GUID-specific named string value from the KAPS registry key HKLM\Software\...\ExpressConnect
        /// </summary>
        internal static bool GetRegistryKAPSStringValue_PERGUID(string guidstr, string ValueName, ref string result)
        {
            RegistryKey rKey = null;
            try
            {
                // Per-adapter string reader; it opens the same GUID subkey as the DWORD variant.
                rKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(app_swkey).OpenSubKey(app_subkey).OpenSubKey(guidstr);
                if (rKey != null)
                {
                    object tempObj = rKey.GetValue(ValueName);
                    if (tempObj != null)
                    {
                        // A non-string value throws here and ends in the catch with a false
                        // return.
                        result = (string)tempObj;
                        string logmessage = String.Format("GetRegistryKAPSStringValue: Get {0} ({1}), under key: {2}", ValueName, result, rKey.ToString());
                        Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                        rKey.Close();
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                string logmessage;
                if (rKey != null)
                    logmessage = String.Format("GetRegistryKAPSStringValue: EXCEPTION {0} - failed to get {1} under key: {2}", e.Message, ValueName, rKey.ToString());
                else
                    logmessage = String.Format("GetRegistryKAPSStringValue: EXCEPTION {0} - failed to get {1}", e.Message, ValueName);
                
                Logger.Instance.Log("[" + System.DateTime.Now.ToString("hh:mm:ss.fff tt") + "] " + logmessage);
                DEBUG.DEBUG_OUT(10, "[KAPS]" + logmessage + "\n");
            }
            if (rKey != null)
                rKey.Close();
            return false;
        }



        /// <summary>
        /// Get the GUID string label KAPS service is collecting Win32_NetworkAdapter and AP scans for
        /// </summary>
        internal static bool GetRegistrySystemGuid(ref string result)
        {
            // Read from the ExpressConnect key itself, not from a GUID subkey.
            return GetRegistryKAPSStringValue("SystemGuid", ref result);
        }

        /// <summary>
        /// Returns the raw JSON text; nothing here parses it.
        /// </summary>
        internal static bool GetProfiledNetworksJson(ref string result)
        {
            return GetRegistryKAPSStringValue("ProfiledNetworksJson", ref result);
        }

        /// <summary>
        /// The SCOREMAX readers here and below return false and leave result unchanged when their
        /// value is absent; none of them supplies a default.
        /// </summary>
        internal static bool GetRegistryAPScoreMaxDefault(ref ulong result)
        {
            return GetRegistryKAPSDWORD("SCOREMAX", ref result);
        }

        internal static bool GetRegistryAPScoreMaxDefault_AC(ref ulong result)
        {
            return GetRegistryKAPSDWORD("SCOREMAX_AC", ref result);
        }

        internal static bool GetRegistryAPScoreMaxDefault_Mid_AC(ref ulong result)
        {
            return GetRegistryKAPSDWORD("SCOREMAX_MID_AC", ref result);
        }

        internal static bool GetRegistryAPScoreMaxDefault_Low_AC(ref ulong result)
        {
            return GetRegistryKAPSDWORD("SCOREMAX_LOW_AC", ref result);
        }

        /// <summary>
        /// The global counters follow the same pattern: the raw DWORD on success, the caller's
        /// value untouched on failure.
        /// </summary>
        internal static bool GetRegistryBootCounter(ref ulong result)
        {
            return GetRegistryKAPSDWORD("BootCounter", ref result);
        }

        internal static bool GetRegistryNumWifiAdapters(ref ulong result)
        {
            return GetRegistryKAPSDWORD("NumWifiAdapters", ref result);
        }

        /// <summary>
        /// Fills the list from a tab-separated string value named by ValueName. The list is cleared
        /// first, so a missing value, an empty string or a failed read all leave it empty rather
        /// than holding stale entries.
        /// </summary>
        internal static void GetRegistryNetAllowDenyList(string ValueName, ref List<string> AllowList)
        {
            AllowList.Clear();
            string result = "";
            if (GetRegistryKAPSStringValue(ValueName, ref result))
            {
                if (result.Length > 0)
                {
                    // Splits on tab. Each non-null field the iterator returns is appended in
                    // order, and the first null ends the loop.
                    CSVHelper csvh = new CSVHelper(result, '\t');
                    string fieldstring = null;
                    // Moves the iterator to the first field before the walk starts.
                    csvh.SetIteratorIndex(0);
                    do
                    {
                        fieldstring = csvh.GetNextIteratedItemString();
                        if (fieldstring != null)
                            AllowList.Add(fieldstring);
                    } while (fieldstring != null);
                }
            }
        }

        /// <summary>
        /// Same split and clearing rules as GetRegistryNetAllowDenyList, fixed to the TelemetryMemo
        /// value under ExpressConnect.
        /// </summary>
        internal static void GetRegistryKAPSTelemetryMemoCsv(ref List<string> KAPSList)
        {
            KAPSList.Clear();
            string result = "";
            if (GetRegistryKAPSStringValue("TelemetryMemo", ref result))
            {
                if (result.Length > 0)
                {
                    CSVHelper csvh = new CSVHelper(result, '\t');
                    string fieldstring = null;
                    csvh.SetIteratorIndex(0);
                    do
                    {
                        fieldstring = csvh.GetNextIteratedItemString();
                        if (fieldstring != null)
                            KAPSList.Add(fieldstring);
                    } while (fieldstring != null);
                }
            }
        }

        /// <summary>
        /// Same as the KAPS version, but reads TelemetryMemo from the ECDBM key, so the two memo
        /// lists come from separate keys.
        /// </summary>
        internal static void GetRegistryDBWMTelemetryMemoCsv(ref List<string> DBWMList)
        {
            DBWMList.Clear();
            string result = "";
            if (GetRegistryDBWMStringValue("TelemetryMemo", ref result))
            {
                if (result.Length > 0)
                {
                    CSVHelper csvh = new CSVHelper(result, '\t');
                    string fieldstring = null;
                    csvh.SetIteratorIndex(0);
                    do
                    {
                        fieldstring = csvh.GetNextIteratedItemString();
                        if (fieldstring != null)
                            DBWMList.Add(fieldstring);
                    } while (fieldstring != null);
                }
            }
        }

        /// <summary>
        /// The value name is the decimal form of index, e.g. index 2 reads the string value named
        /// "2" from the ExpressConnect key.
        /// </summary>
        internal static bool GetAdapterGuidForIndex(int index, ref string result)
        {
            string statusGroup = index.ToString();
            //get GUID string for AP
            if (GetRegistryKAPSStringValue(statusGroup, ref result))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The per-adapter DWORD readers from here down return the raw value, or false when it is
        /// absent. The Is... methods further down decide what absence means for each flag.
        /// </summary>
        internal static bool GetRegistryAdapterEnabled(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "AdapterEnabled", ref result);
        }

        internal static bool GetRegistryRadioEnabled(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "RadioEnabled", ref result);
        }

        internal static bool GetRegistryVPNInhibited(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "VPNInhibited", ref result);
        }

        internal static bool GetRegistryAirplaneModeInhibited(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "AirplaneInhibited", ref result);
        }

        internal static bool GetRegistryKAPSEnable(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "Enabled", ref result);
        }

        internal static bool GetRegistryPreferPrivateNetwork(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "PreferPrivateNetwork", ref result);
        }

        internal static bool GetRegistryLatchToPrivateNetwork(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "LatchToPrivate", ref result);
        }

        internal static bool GetRegistryForceAutoConnect(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "ForceAutoConnect", ref result);
        }

        /// <summary>
        /// The value name is PassiveSuggestMode. It can hold more than an on/off flag, as
        /// GetPassiveModeState shows.
        /// </summary>
        internal static bool GetRegistryPassiveMode(string guid, ref ulong result)
        {
            return GetRegistryKAPSDWORD_PERGUID(guid, "PassiveSuggestMode", ref result);
        }

        /// <summary>
        /// A missing or unreadable value becomes 10 and success is reported, so this method returns
        /// true on every path.
        /// </summary>
        internal static bool GetRegistryScanInterval(string guid, ref ulong result)
        {
            bool resultbool =  GetRegistryKAPSDWORD_PERGUID(guid, "ScanInterval", ref result);
            if (resultbool == false)
            {
                result = 10;
                resultbool = true;
            }
            return resultbool;
        }

        /// <summary>
        /// Same fallback pattern as the scan interval, with 70 as the default.
        /// </summary>
        internal static bool GetRegistryLQCThreshold(string guid, ref ulong result)
        {
            bool resultbool = GetRegistryKAPSDWORD_PERGUID(guid, "LQCThreshold", ref result);
            if (resultbool == false)
            {
                result = 70;
                resultbool = true;
            }
            return resultbool;
        }

        /// <summary>
        /// Same fallback pattern, with 1 as the default.
        /// </summary>
        internal static bool GetRegistryAPScoreThreshold(string guid, ref ulong result)
        {
            bool resultbool = GetRegistryKAPSDWORD_PERGUID(guid, "APScoreThreshold", ref result);
            if (resultbool == false)
            {
                result = 1;
                resultbool = true;
            }
            return resultbool;
        }

        internal static bool GetRegistryKAPSProfiledNetworksInRangeJsonString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "ProfiledNetworksInRangeJson", ref result);
        }

        /// <summary>
        /// Raw candidate text; PollRegistryForAPCandidates does the splitting.
        /// </summary>
        internal static bool GetRegistryKAPSCandidatesCSVString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "CandidatesCSV", ref result);
        }

        internal static bool GetRegistryKAPSNONCandidatesCSVString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "NONCandidatesCSV", ref result);
        }

        
        /// <summary>
        /// The per-adapter string readers from here down return the raw text, or false when the
        /// value is absent or not a string.
        /// </summary>
        internal static bool GetRegistryConnectedNetworkString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "ConnectedNetwork", ref result);
        }

        /// <summary>
        /// An absent value maps to 0 with a true return, so a missing rate cannot be told apart
        /// from a stored 0.
        /// </summary>
        internal static bool GetRegistryConnectedLinkRateTX(string guid, ref ulong result)
        {
            bool resultbool = GetRegistryKAPSDWORD_PERGUID(guid, "ConnectedLinkRateTX", ref result);
            if (resultbool == false)
            {
                result = 0;
                resultbool = true;
            }
            return resultbool;
        }

        internal static bool GetRegistryConnectedLinkRateRX(string guid, ref ulong result)
        {
            bool resultbool = GetRegistryKAPSDWORD_PERGUID(guid, "ConnectedLinkRateRX", ref result);
            if (resultbool == false)
            {
                result = 0;
                resultbool = true;
            }
            return resultbool;
        }

        internal static bool GetRegistryConnectedNetworkSsidString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "ConnectedSsid", ref result);
        }

        internal static bool GetRegistryConnectedNetworkBssidString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "ConnectedBssid", ref result);
        }

        internal static bool GetRegistryConnectStatusString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "ConnectStatus", ref result);
        }

        internal static bool GetRegistrySuggestedNetworkString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "SuggestedNetwork", ref result);
        }

        internal static bool GetRegistrySuggestedNetworkSSIDString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "SuggestedNetworkSSID", ref result);
        }

        internal static bool GetRegistrySuggestedNetworkBSSIDString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "SuggestedNetworkBSSID", ref result);
        }

        internal static bool GetRegistrySuggestedNetworkReasonString(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "SuggestedNetworkReason", ref result);
        }

        internal static bool GetRegistryStatusMessage(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "StatusMessage", ref result);
        }

        internal static bool GetRegistryAdapterName(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "AdapterName", ref result);
        }

        internal static bool GetRegistryAdapterDescription(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "AdapterDescription", ref result);
        }

        internal static bool GetRegistryAdapterHighestPHYClass(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "AdapterHighestPHYClass", ref result);
        }

        internal static bool GetRegistryAdapterGuid(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "AdapterGuid", ref result);
        }

        internal static bool GetRegistryAdapterMac(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "AdapterMac", ref result);
        }

        /// <summary>
        /// Raw score JSON, decoded by GetScoreCfgFromRegistry.
        /// </summary>
        internal static bool GetRegistryScoreCfgJson(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "ScoreCfgJson", ref result);
        }

        /// <summary>
        /// Raw deny-list JSON, decoded by GetDenylistFromRegistryAsArrayOfArrayInternal.
        /// </summary>
        internal static bool GetRegistryDenylistJson(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "DenylistJson", ref result);
        }

        /// <summary>
        /// Raw allow-list JSON, decoded by GetAllowlistFromRegistryInternal.
        /// </summary>
        internal static bool GetRegistryAllowlistJson(string guid, ref string result)
        {
            return GetRegistryKAPSStringValue_PERGUID(guid, "AllowlistJson", ref result);
        }

        //get all candidates from registry CANDIDATES
        internal static void PollRegistryForAPCandidates(string guid, ref List<Candidate> candidates)
        {
            // Cleared first, so a missing or empty CandidatesCSV leaves an empty list.
            candidates.Clear();
            string result = "";
            // The bool is ignored. On failure result stays "", and the length test below skips
            // parsing.
            GetRegistryKAPSCandidatesCSVString(guid, ref result);
            if (result.Length>0)
            {
                // Two levels of splitting: tab separates candidates, and vertical tab separates
                // one candidate's fields. Text laid out as "f1\vf2\tg1\vg2" therefore describes
                // two candidates with two fields each.
                CSVHelper csvh = new CSVHelper(result, '\t');
                string fieldstring = null;
                csvh.SetIteratorIndex(0);
                do
                {
                    fieldstring = csvh.GetNextIteratedItemString();
                    if (fieldstring != null)
                    {
                        //create a candidate AP
                        CANDIDATE apCandidate = new CANDIDATE();
                        // Fields go to the builder in the order they appear. CreateCandidate then
                        // yields the Candidate that is stored, one per tab-separated entry.
                        CSVHelper scorecsvh = new CSVHelper(fieldstring, '\v');
                        string scorefieldstring = null;
                        scorecsvh.SetIteratorIndex(0);
                        do
                        {
                            scorefieldstring = scorecsvh.GetNextIteratedItemString();
                            if (scorefieldstring != null)
                            {
                                apCandidate.AddField(scorefieldstring);
                            }
                        } while (scorefieldstring != null);
                        candidates.Add(apCandidate.CreateCandidate());
                    }
                } while (fieldstring != null);
            }
        }

        //get all non-candidates from registry NONCANDIDATES
        internal static void PollRegistryForAPNONCandidates(string guid, ref List<Candidate> candidates)
        {
            // Parses exactly as PollRegistryForAPCandidates does, but reads NONCandidatesCSV; the
            // same Candidate type holds both sets.
            candidates.Clear();
            string result = "";
            GetRegistryKAPSNONCandidatesCSVString(guid, ref result);
            if (result.Length>0)
            {
                CSVHelper csvh = new CSVHelper(result, '\t');
                string fieldstring = null;
                csvh.SetIteratorIndex(0);
                do
                {
                    fieldstring = csvh.GetNextIteratedItemString();
                    if (fieldstring != null)
                    {
                        //create a candidate AP
                        CANDIDATE apCandidate = new CANDIDATE();
                        CSVHelper scorecsvh = new CSVHelper(fieldstring, '\v');
                        string scorefieldstring = null;
                        scorecsvh.SetIteratorIndex(0);
                        do
                        {
                            scorefieldstring = scorecsvh.GetNextIteratedItemString();
                            if (scorefieldstring != null)
                            {
                                apCandidate.AddField(scorefieldstring);
                            }
                        } while (scorefieldstring != null);
                        candidates.Add(apCandidate.CreateCandidate());
                    }
                } while (fieldstring != null);
            }
        }

        /// <summary>
        /// The string getters from here through GetProfiledNetworksInRangeJsonString start from ""
        /// and ignore the bool. An absent value or failed read therefore returns an empty string,
        /// never null.
        /// </summary>
        internal static string GetAdapterName(string guid)
        {
            string nameresult = "";
            GetRegistryAdapterName(guid, ref nameresult);
            return nameresult;
        }

        internal static string GetAdapterDescription(string guid)
        {
            string nameresult = "";
            GetRegistryAdapterDescription(guid, ref nameresult);
            return nameresult;
        }

        internal static string GetAdapterGuid(string guid)
        {
            string result = "";
            GetRegistryAdapterGuid(guid, ref result);
            return result;
        }

        internal static string GetAdapterMac(string guid)
        {
            string result = "";
            GetRegistryAdapterMac(guid, ref result);
            return result;
        }

        internal static string GetAdapterHighestPHYClass(string guid)
        {
            string result = "";
            GetRegistryAdapterHighestPHYClass(guid, ref result);
            return result;
        }

        internal static string GetStatusMessage(string guid)
        {
            string result = "";
            GetRegistryStatusMessage(guid, ref result);
            return result;
        }

        internal static string GetCurrentNetwork(string guid)
        {
            string result = "";
            GetRegistryConnectedNetworkString(guid, ref result);
            return result;
        }

        internal static string GetCurrentSsid(string guid)
        {
            string result = "";
            GetRegistryConnectedNetworkSsidString(guid, ref result);
            return result;
        }

        internal static string GetCurrentBssid(string guid)
        {
            string result = "";
            GetRegistryConnectedNetworkBssidString(guid, ref result);
            return result;
        }

        /// <summary>
        /// Both link-rate getters return 0 when the value is absent, because the underlying readers
        /// substitute 0.
        /// </summary>
        internal static ulong GetConnectedLinkRateTX(string guid)
        {
            ulong result = 0;
            GetRegistryConnectedLinkRateTX(guid, ref result);
            return result;
        }

        internal static ulong GetConnectedLinkRateRX(string guid)
        {
            ulong result = 0;
            GetRegistryConnectedLinkRateRX(guid, ref result);
            return result;
        }

        internal static string GetCurrentConnectStatus(string guid)
        {
            string result = "";
            GetRegistryConnectStatusString(guid, ref result);
            return result;
        }

        internal static string GetSuggestedNetwork(string guid)
        {
            string result = "";
            GetRegistrySuggestedNetworkString(guid, ref result);
            return result;
        }

        internal static string GetSuggestedNetworkSSID(string guid)
        {
            string result = "";
            GetRegistrySuggestedNetworkSSIDString(guid, ref result);
            return result;
        }

        internal static string GetSuggestedNetworkBSSID(string guid)
        {
            string result = "";
            GetRegistrySuggestedNetworkBSSIDString(guid, ref result);
            return result;
        }

        internal static string GetSuggestedNetworkReason(string guid)
        {
            string result = "";
            GetRegistrySuggestedNetworkReasonString(guid, ref result);
            return result;
        }

        internal static string GetProfiledNetworksInRangeJsonString(string guid)
        {
            string result = "";
            GetRegistryKAPSProfiledNetworksInRangeJsonString(guid, ref result);
            return result;
        }

        /// <summary>
        /// Installed here means only that the ExpressConnect key exists; no service state is
        /// queried.
        /// </summary>
        internal static bool IsServiceInstalled()
        {
            return KAPS_ApplicationKeyExists();
        }

        /// <summary>
        /// A missing key gives false. If the key is present but Enabled is absent or unreadable,
        /// the result is true, so the default is on. Only a stored 0 turns it off, and any nonzero
        /// value, e.g. 2, counts as on.
        /// </summary>
        internal static bool IsServiceEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryKAPSEnable(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike IsServiceEnabled, absence means false: the flag must be present and nonzero. The
        /// VPN, airplane, radio, adapter, prefer-private, force-auto-connect and passive checks
        /// below all follow this rule.
        /// </summary>
        internal static bool IsVPNInhibited(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryVPNInhibited(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        internal static bool IsAirplaneModeInhibited(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryAirplaneModeInhibited(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        internal static bool IsRadioEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryRadioEnabled(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        internal static bool IsAdapterEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryAdapterEnabled(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        internal static bool IsPreferPrivateEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryPreferPrivateNetwork(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Defaults to true in both fallback cases, even when the ExpressConnect key itself is
        /// missing. Only a stored 0 returns false.
        /// </summary>
        internal static bool IsLatchToPrivateEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryLatchToPrivateNetwork(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return true;
        }

        internal static bool IsForceAutoConnectEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryForceAutoConnect(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Any nonzero PassiveSuggestMode counts as enabled here, including the values that
        /// GetPassiveModeState tells apart.
        /// </summary>
        internal static bool IsPassiveModeEnabled(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryPassiveMode(guid, ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Maps PassiveSuggestMode as follows: 0 gives Disabled, 1 gives InternalEvent, and 2 or
        /// any larger value gives Popup. A missing value or missing key also gives Popup, so
        /// Disabled requires an explicit 0.
        /// </summary>
        internal static PassiveModeState GetPassiveModeState(string guid)
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryPassiveMode(guid, ref result))
                {
                    if (result == 0)
                        return PassiveModeState.Disabled;
                    else if (result == 1)
                        return PassiveModeState.InternalEvent;
                    else
                        return PassiveModeState.Popup;
                }
                return PassiveModeState.Popup;
            }
            return PassiveModeState.Popup;
        }

        /// <summary>
        /// The seed matches the reader's fallback. GetRegistryScanInterval writes 10 itself on
        /// failure, so an absent value returns 10 either way.
        /// </summary>
        internal static ulong GetScanInterval(string guid)
        {
            ulong result = 10;
            GetRegistryScanInterval(guid, ref result);
            return result;
        }

        /// <summary>
        /// Returns 70 when the value is absent, through the reader's own fallback.
        /// </summary>
        internal static ulong GetLQCThreshold(string guid)
        {
            ulong result = 70;
            GetRegistryLQCThreshold(guid, ref result);
            return result;
        }

        /// <summary>
        /// Returns 1 when the value is absent, through the reader's own fallback.
        /// </summary>
        internal static ulong GetAPScoreThreshold(string guid)
        {
            ulong result = 1;
            GetRegistryAPScoreThreshold(guid, ref result);
            return result;
        }

        //return a set of score values from registry
        internal static ScoreConfigParameterSet GetScoreCfgFromRegistry(string guid)
        {
            // A successful parse is returned as is and is not merged with the defaults. An absent
            // value or any parse error falls through to a fresh default set.
            ScoreConfigParameterSet scorecfg;
            string result = "";
            if (GetRegistryScoreCfgJson(guid, ref result))
            {
                try
                {
                    // The serializer reads from a stream, so the JSON text is first turned into
                    // bytes. This path uses ASCII bytes, while the allow-list and deny-list
                    // readers use UTF-16.
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(ScoreConfigParameterSet));
                    MemoryStream memStream = new MemoryStream(Encoding.ASCII.GetBytes(result));
                    return (ScoreConfigParameterSet)jsonSerializer.ReadObject(memStream);
                }
                catch (System.Exception exp)
                {
                    // Parse failures go only to debug output, not to the Logger that the registry
                    // readers write to.
                    DEBUG.DEBUG_OUT(102, "[KAPS]GetScoreCfgFromRegistry: EXCEPTION - " + exp.Message + "\n");
                }
            }
            //if we failed read any, return Logic default value set
            scorecfg = new ScoreConfigParameterSet();
            // Only the six fields set in SetDefaultScoreValues are filled in on this fallback.
            SetDefaultScoreValues(ref scorecfg);
            return scorecfg;
        }

        /// <summary>
        /// Sets only these six fields; any other members of the set keep whatever values they
        /// already held.
        /// </summary>
        internal static void SetDefaultScoreValues(ref ScoreConfigParameterSet cfg)
        {
            cfg.SQMax = 30;
            cfg.PNMax = 1;
            cfg.MUMIMOMax = 5;
            cfg.MBPSBumpMax = 5;
            cfg.QBSSBumpMax = 10;
            cfg.NOISEMax = 10;
        }

        /// <summary>
        /// Gives callers the same defaults that GetScoreCfgFromRegistry falls back to.
        /// </summary>
        internal static ScoreConfigParameterSet GetDefaultScoreValues()
        {
            ScoreConfigParameterSet cfg = new ScoreConfigParameterSet();
            SetDefaultScoreValues(ref cfg);
            return cfg;
        }

        //return list of DenylistEntry for a given Connection
        internal static List<DenylistEntry> GetDenylistFromRegistry(string guid)
        {
            // Returns an empty list, never null, when the JSON is absent or fails to parse.
            List<DenylistEntry> resultList = new List<DenylistEntry>();
            string[][] profiles = GetDenylistFromRegistryAsArrayOfArrayInternal(guid);
            if (profiles != null)
            {
                for (int i = 0; i < profiles.Length; i++)
                {
                    // Each inner array is read as a pair, and elements 0 and 1 go to the entry in
                    // that order. E.g. [["a","b"]] yields one entry built from "a" and "b". An
                    // inner array shorter than two, or a null one, throws out of this method,
                    // because nothing here catches it.
                    DenylistEntry denylistEntry = new DenylistEntry(profiles[i][0], profiles[i][1]);
                    resultList.Add(denylistEntry);
                }
            }
            return resultList;
        }

        //return a String[][] Denyset for a given APProfiled
        internal static string[][] GetDenylistFromRegistryAsArrayOfArrayInternal(string guid)
        {
            // Returns null, not an empty array, when the value is missing or the JSON does not
            // parse. Callers must therefore check for null, as GetDenylistFromRegistry does.
            string result = "";
            if (GetRegistryDenylistJson(guid, ref result))
            {
                try
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(string[][]));
                    // Uses UTF-16 little-endian bytes; the serializer's JSON reader detects this
                    // encoding from the byte content.
                    MemoryStream memStream = new MemoryStream(Encoding.Unicode.GetBytes(result));
                    return (string[][])jsonSerializer.ReadObject(memStream);
                }
                catch (System.Exception exp)
                {
                    DEBUG.DEBUG_OUT(102, "[KAPS]GetDenylistFromRegistryAsArrayOfArrayInternal: EXCEPTION - " + exp.Message + "\n");
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes like the deny-list reader, but from a string the caller supplies instead of the
        /// registry. Any parse error returns null, and so does a null input, because GetBytes
        /// throws and the catch takes it.
        /// </summary>
        internal static string[][] ConvertStringtoArrayOfArrayInternal(string DenylistJsonStr)
        {
            try
            {
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(string[][]));
                MemoryStream memStream = new MemoryStream(Encoding.Unicode.GetBytes(DenylistJsonStr));
                return (string[][])jsonSerializer.ReadObject(memStream);
            }
            catch (System.Exception exp)
            {
                DEBUG.DEBUG_OUT(102, "[KAPS]ConvertStringtoArrayOfArrayInternal: EXCEPTION - " + exp.Message + "\n");
            }
            return null;
        }
        //return list of AllowlistEntry for a given Connection
        internal static List<AllowlistEntry> GetAllowlistFromRegistry(string guid)
        {
            // Returns an empty list, never null, when the JSON is absent or fails to parse.
            List<AllowlistEntry> resultList = new List<AllowlistEntry>();
            string[][] profiles = GetAllowlistFromRegistryInternal(guid);
            if (profiles != null)
            {
                for (int i = 0; i < profiles.Length; i++)
                {
                    // Same pair rule as the deny list: each inner array needs at least two
                    // non-null-array elements, or this loop throws to the caller.
                    AllowlistEntry allowlistEntry = new AllowlistEntry(profiles[i][0], profiles[i][1]);
                    resultList.Add(allowlistEntry);
                }
            }
            return resultList;
        }

        //return a String[][] Allowset for a given APProfiled
        internal static string[][] GetAllowlistFromRegistryInternal(string guid)
        {
            // Returns null on a missing value or a parse error, in the same way as the deny-list
            // reader.
            string result = "";
            if (GetRegistryAllowlistJson(guid, ref result))
            {
                try
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(string[][]));
                    MemoryStream memStream = new MemoryStream(Encoding.Unicode.GetBytes(result));
                    return (string[][])jsonSerializer.ReadObject(memStream);
                }
                catch (System.Exception exp)
                {
                    DEBUG.DEBUG_OUT(102, "[KAPS]GetAllowlistFromRegistryInternal: EXCEPTION - " + exp.Message + "\n");
                }
            }
            return null;
        }

        internal static bool GetRegistryLBEnable(ref ulong result)
        {
            return GetRegistryKAPSDWORD("LBEnabled", ref result);
        }

        /// <summary>
        /// Off by default: a missing key or a missing LBEnabled value both give false, and only a
        /// stored nonzero value gives true.
        /// </summary>
        internal static bool IsLBEnabled()
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryLBEnable(ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false; //the LB must be OFF
        }

        /// <summary>
        /// The global raw readers here and below return false and leave result unchanged when their
        /// value is absent.
        /// </summary>
        internal static bool GetRegistryRalveZa(ref ulong result)
        {
            return GetRegistryKAPSDWORD("RalveZa", ref result);
        }

        internal static bool GetRegistryVPNFound(ref ulong result)
        {
            return GetRegistryKAPSDWORD("VPNFound", ref result);
        }

        internal static bool GetRegistryIgnoreVPN(ref ulong result)
        {
            return GetRegistryKAPSDWORD("IgnoreVPN", ref result);
        }

        internal static bool GetRegistryIDET(ref ulong result)
        {
            return GetRegistryKAPSDWORD("IDET", ref result);
        }

        internal static bool GetRegistryScoreDiffPercentage(ref ulong result)
        {
            return GetRegistryKAPSDWORD("SCOREDIFFPCT", ref result);
        }

        internal static bool GetRegistryServiceEnable(ref ulong result)
        {
            return GetRegistryKAPSDWORD("ServiceEnable", ref result);
        }

        /// <summary>
        /// Normalizes to 0 or 1 and always reports success. The seed of 1 makes an absent value
        /// give 1. A stored 1 gives 1, while 0 or any other value, such as 2, gives 0.
        /// </summary>
        internal static bool GetRegistryRoamingEnabled(ref ulong result)
        {
            ulong tempresult = 1;
            GetRegistryKAPSDWORD("RoamingEnabled", ref tempresult);
            if (tempresult == 1)
                result = 1;
            else
                result = 0;
            return true;
        }

        /// <summary>
        /// Same normalization, seeded with 0. An absent value gives 0, only a stored 1 gives 1, and
        /// e.g. 3 gives 0.
        /// </summary>
        internal static bool GetRegistryDBWMEnable(ref ulong result)
        {
            ulong tempresult = 0;
            GetRegistryKAPSDWORD("DBWMEnable", ref tempresult);
            if (tempresult == 1)
                result = 1;
            else
                result = 0;
            return true;
        }

        /// <summary>
        /// On failure result becomes 15, yet false is still returned, unlike the other defaulting
        /// readers. GetRTAudioModeMbps ignores the bool, so it sees 15.
        /// </summary>
        internal static bool GetRegistryRTAudioModeMbps(ref ulong result)
        {
            bool resultbool = GetRegistryKAPSDWORD("RTAudioModeMbps", ref result);
            if (resultbool == false) // cannot be zero
            {
                result = 15;
            }
            return resultbool;
        }

        /// <summary>
        /// Limits the result to 0, 1 or 2. An absent value or any other number, such as 5, gives 0,
        /// and the method always returns true.
        /// </summary>
        internal static bool GetRegistryRTAudioMode(ref ulong result)
        {
            ulong tempresult = 0;
            GetRegistryKAPSDWORD("RTAudioMode", ref tempresult);
            if (tempresult == 2)
                result = 2;
            else if (tempresult == 1)
                result = 1;
            else
                result = 0;

            return true;
        }

        /// <summary>
        /// Looks in ExpressConnect first, then in ECDBM, and the first value found wins. A value
        /// present only in ECDBM is used; one present in both comes from ExpressConnect. If neither
        /// is found the result is 0, and every path returns true.
        /// </summary>
        internal static bool GetRegistryDBWMProbeMonthBudgetMB(ref ulong result)
        {
            ulong tempresult = 0;
            if (GetRegistryKAPSDWORD("DBWMProbeMonthBudgetMB", ref tempresult))
            {
                result = tempresult;
                return true;
            }
            else if (GetRegistryDBWMDWORD("DBWMProbeMonthBudgetMB", ref tempresult))
            {
                result = tempresult;
                return true;
            }
            result = 0;
            return true;
        }

        /// <summary>
        /// Result is zeroed before the read, so on failure the caller sees 0 alongside false,
        /// whatever it passed in.
        /// </summary>
        internal static bool GetRegistryCacheDW(ref ulong result)
        {
            result = 0;
            return GetRegistryKAPSDWORD("TelemetryConnectionsCSVFileSizeMB", ref result);
        }

        /// <summary>
        /// Combines two flags, each seeded to 1 so that absence counts as on. Both equal to 1, or
        /// both absent, gives 2. EnablePost 1 with FastPost 0 gives 1. EnablePost anything other
        /// than 1 gives 0, whatever FastPost holds.
        /// </summary>
        internal static bool GetRegistryPOSTMode(ref ulong result)
        {
            ulong EnablePost = 1;
            GetRegistryKAPSDWORD("EnablePost", ref EnablePost);
            ulong FastPost = 1;
            GetRegistryKAPSDWORD("FastPost", ref FastPost);
            if (EnablePost == 1 && FastPost == 1)
                result = 2; //fast
            else if (EnablePost == 1)
                result = 1; //normal
            else
                result = 0;// off
            return true; //always true
        }

        /// <summary>
        /// The pilot and survey readers here and below are plain raw readers with no defaults.
        /// </summary>
        internal static bool GetRegistryEnablePilot(ref ulong result)
        {
            return GetRegistryKAPSDWORD("EnablePilot", ref result);
        }

        internal static bool GetRegistrySurvey1(ref ulong result)
        {
            return GetRegistryKAPSDWORD("Survey1", ref result);
        }

        internal static bool GetRegistrySurvey2(ref ulong result)
        {
            return GetRegistryKAPSDWORD("Survey2", ref result);
        }

        internal static bool GetRegistrySurvey3(ref ulong result)
        {
            return GetRegistryKAPSDWORD("Survey3", ref result);
        }

        internal static bool GetRegistryInstallTime(ref ulong result)
        {
            return GetRegistryKAPSDWORD("InstallTime", ref result);
        }

        /// <summary>
        /// Unlike most raw readers, this one always reports success, because it substitutes its
        /// default.
        /// </summary>
        internal static bool GetRegistryLBWeightMode(ref ulong result)
        {
            bool resultbool = GetRegistryKAPSDWORD("LBWeightMode", ref result);
            if (resultbool == false)
            {
                result = 2; //Weight mode at DHCPO3 is the default setting
                resultbool = true;
            }
            return resultbool;
        }

        internal static ulong GetLBWeightMode()
        {
            // The seed equals the reader's fallback, so an absent value yields 2 either way.
            ulong result = 2;
            GetRegistryLBWeightMode(ref result);
            return result;
        }

        internal static bool GetRegistryLBPaused(ref ulong result)
        {
            return GetRegistryKAPSDWORD("LBPaused", ref result);
        }

        /// <summary>
        /// Same shape as IsLBEnabled: the key and the value must both be present, nonzero means
        /// paused, and anything missing means not paused.
        /// </summary>
        internal static bool IsLBPaused()
        {
            if (KAPS_ApplicationKeyExists())
            {
                ulong result = 0;
                if (GetRegistryLBPaused(ref result))
                {
                    if (result == 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        //This method will check if the LB Awareness service exists on the machine.
        internal static bool IsLBAvailable()
        {
            // Makes two checks. The service's registry entry must exist without a deletion flag,
            // and the service controller must then answer a status query.
            if (IsLbCoSvcInstalled())
            {
                try
                {
                    ServiceController sc = new ServiceController("LbCoSvc");
                    // Reading Status is what queries the service control manager. If that fails,
                    // the exception lands in the catch and false is returned.
                    ServiceControllerStatus lbstatus = sc.Status;
                    sc.Dispose();
                    return true;
                }
                catch (System.Exception e)
                {
                    DEBUG.DEBUG_OUT(10, "[KAPS]IsLBAvailable: EXCEPTION - " + e.Message + "\n");
                }
            }
            return false;
        }

        /// <summary>
        /// The value getters from here on seed a default, call the ref reader, ignore its bool, and
        /// return either the seed or the value read.
        /// </summary>
        internal static ulong GetRalveZa()
        {
            ulong result = 0;
            GetRegistryRalveZa(ref result);
            return result;
        }

        /// <summary>
        /// Any nonzero VPNFound gives true; an absent value gives false.
        /// </summary>
        internal static bool GetVPNFound()
        {
            ulong result = 0;
            GetRegistryVPNFound(ref result);
            if (result == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        internal static ulong GetIgnoreVPN()
        {
            ulong result = 0;
            GetRegistryIgnoreVPN(ref result);
            return result;
        }

        internal static ulong GetIDET()
        {
            ulong result = 0;
            GetRegistryIDET(ref result);
            return result;
        }

        internal static ulong ScoreDiffPercentage()
        {
            ulong result = 0;
            GetRegistryScoreDiffPercentage(ref result);
            return result;
        }

        internal static ulong GetRoamingEnable()
        {
            // The reader already writes 1 when the value is absent, so this seed does not change
            // the outcome.
            ulong result = 1;//default to ON
            GetRegistryRoamingEnabled(ref result);
            return result;
        }

        internal static ulong GetServiceEnable()
        {
            // An absent ServiceEnable yields 1 here, because the reader leaves the seed untouched.
            // A stored value is returned without normalization, e.g. 7 stays 7.
            ulong result = 1;
            GetRegistryServiceEnable(ref result);
            return result;
        }

        internal static ulong GetDBWMEnable()
        {
            ulong result = 0;
            GetRegistryDBWMEnable(ref result);
            return result;
        }

        internal static ulong GetRTAudioModeMbps()
        {
            // This seed is always replaced: the reader writes 15 when the value is absent.
            ulong result = 0;
            GetRegistryRTAudioModeMbps(ref result);
            return result;
        }

        internal static ulong GetRTAudioMode()
        {
            ulong result = 0;
            GetRegistryRTAudioMode(ref result);
            return result;
        }

        internal static ulong GetDBWMProbeMonthBudgetMB()
        {
            // The reader returns the ExpressConnect value, else the ECDBM value, else 0, so this
            // seed only matches its last case.
            ulong result = 0;
            GetRegistryDBWMProbeMonthBudgetMB(ref result);
            return result;
        }

        internal static ulong GetCacheDW()
        {
            // The reader zeroes result itself, so this method returns 0 whenever the value is
            // absent.
            ulong result = 0;
            GetRegistryCacheDW(ref result);
            return result;
        }

        internal static ulong GetPOSTMode()
        {
            ulong result = 0; //0 = off,1 = on,2= faston
            // The result is always one of 0, 1 or 2, because the reader assigns a value in every
            // case.
            GetRegistryPOSTMode(ref result);
            return result;
        }

        internal static ulong GetEnablePilot()
        {
            ulong result = 0;
            GetRegistryEnablePilot(ref result);
            return result;
        }

        internal static ulong GetSurvey1()
        {
            ulong result = 0;
            GetRegistrySurvey1(ref result);
            return result;
        }

        internal static ulong GetSurvey2()
        {
            ulong result = 0;
            GetRegistrySurvey2(ref result);
            return result;
        }

        internal static ulong GetSurvey3()
        {
            ulong result = 0;
            GetRegistrySurvey3(ref result);
            return result;
        }

        /// <summary>
        /// InstallTime is returned as stored after int conversion; an absent value gives 0.
        /// </summary>
        internal static ulong GetInstallTime()
        {
            ulong result = 0;
            GetRegistryInstallTime(ref result);
            return result;
        }
    }
    #endregion

}
