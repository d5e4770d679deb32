/*
 * Reads and writes five BIOS settings through the BiosIntfAgent calls: hyper-threading, NUMA and
 * turbo boost use paired enable and disable tokens, camera vision sensing uses a named string
 * attribute, and the CPU core count uses one numeric token or, where that token is missing, a
 * family of per-count legacy tokens. IsBiosAttributeSupported(CpuCore) must run before CpuCore is
 * read or written, because it sets the legacy flag and fills SupportedCpuCoreValues. Failed reads
 * log a warning and yield null. Failed writes log an error and yield a failure Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveZa.BiosIntf;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.BiosAttributes.DataModel;
using Logger = Torritix.Obviria.Logger;

namespace RalveZa.Plugin.BiosAttributes
{
    #pragma warning disable CA1707
    #pragma warning disable CA1307
    #pragma warning disable CA1064
    internal sealed class BiosAttributeManager
    {
        internal delegate BiosIntfStatus TokenFuncGet(ushort tokenId, ref MarshalBiosData biosData);
        internal delegate BiosIntfStatus TokenFuncSet(ushort tokenId, ref MarshalBiosData biosData, ushort? value = null);
        internal delegate BiosIntfStatus AttributeFuncGet(string attribute, out string value);
        internal delegate BiosIntfStatus AttributeFuncSet(string attribute, string value);

        const string CORES_ALL = "CoresAll";
        const string LEGACY_CPU_CORE_TAG = "CpuCore_";

        /// <summary>
        /// These fields are not readonly, so each of the four BIOS calls can be replaced by any
        /// function of the same delegate shape. Every read and write in this class goes through
        /// them.
        /// </summary>
        static TokenFuncGet _GetToken = BiosIntfAgent.GetToken;
        static TokenFuncSet _SetToken = BiosIntfAgent.SetToken;

        static AttributeFuncGet _GetAttribute = BiosIntfAgent.GetAttribute;
        static AttributeFuncSet _SetAttribute = BiosIntfAgent.SetAttribute;

        static readonly Logger.ILog _Logger = Logger.LogManager.GetLogger(typeof(BiosAttributeManager));

        /// <summary>
        /// Only IsBiosAttributeSupported(CpuCore) sets this, and never back to false. It becomes
        /// true when the CpuCore token is unreadable but CpuCore_CoresAll is readable. Until that
        /// probe runs, CpuCore get and set behave as on a non-legacy platform.
        /// </summary>
        static bool _LegacyBiosPlatform;

        static string BoolToString(bool value)
        {
            return value ? "Enabled" : "Disabled";
        }
        /// <summary>
        /// Matching ignores case, so "ENABLED" and "true" both give true. Any other text, null
        /// included, gives false, which makes SetBiosAttribute pick the disable token.
        /// </summary>
        static bool StringToBool(string value)
        {
            // On some platforms they return "True"/"False" instead of "Enabled"/"Disabled", so we handle both cases.
            return new[] { "Enabled", "True" }.Any(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// This is null until IsBiosAttributeSupported(CpuCore) succeeds, and each successful call
        /// replaces it.
        /// </summary>
        public static string[] SupportedCpuCoreValues { get; private set; }

        public static MarshalBiosData? GetToken(DaTokenId tokenId)
        {
            // cbRes1 starts at -1, so a call that leaves it untouched still counts as a failure.
            // Success needs both the returned status and cbRes1 to equal SUCCESS.
            var biosData = new MarshalBiosData { cbRes1 = -1 };
            var retIntf = _GetToken(unchecked((ushort)tokenId), ref biosData);
            if (retIntf != BiosIntfStatus.SUCCESS || biosData.cbRes1 != (int)BiosIntfStatus.SUCCESS)
            {
                _Logger.Warn($"Not Support {nameof(GetToken)} for {Enum.GetName(typeof(DaTokenId), tokenId)}. Status: {Enum.GetName(typeof(BiosIntfStatus), retIntf)}. Result: {biosData.cbRes1}");
                return null;
            }

            return biosData;
        }

        public static string GetAttribute(string attributeName)
        {
            var retIntf = _GetAttribute(attributeName, out string value);
            if (retIntf != BiosIntfStatus.SUCCESS)
            {
                _Logger.Warn($"Not Support {nameof(GetAttribute)} for {attributeName}. Status: {Enum.GetName(typeof(BiosIntfStatus), retIntf)}.");
                return null;
            }

            return value;
        }

        /// <summary>
        /// A token counts as set when it is readable and its cbRes2 is nonzero. An unreadable token
        /// counts as not set, so its setting reads as Disabled.
        /// </summary>
        public static bool IsSet(DaTokenId tokenId)
        {
            var biosData = GetToken(tokenId);
            return biosData != null && biosData.Value.cbRes2 != 0;
        }

        /// <summary>
        /// A null value goes straight to the agent, and the enable and disable tokens are set with
        /// no value. Success reports the Reboot state, while SetAttribute reports Applied.
        /// </summary>
        public static Result SetToken(DaTokenId tokenId, ushort? value = null)
        {
            var inData = new MarshalBiosData();
            var retIntf = _SetToken(unchecked((ushort)tokenId), ref inData, value);
            if (retIntf != BiosIntfStatus.SUCCESS || inData.cbRes1 != (int)BiosIntfStatus.SUCCESS)
            {
                var message = $"Failed to set BIOS attribute {Enum.GetName(typeof(DaTokenId), tokenId)}. Status: {Enum.GetName(typeof(BiosIntfStatus), retIntf)}.";
                _Logger.Error(message);
                return SettingsChangeResult.Fail(FailCode.BiosAttributesOperationFailed, new DisplayableValue<string>(message));
            }

            return SettingsChangeResult.Success(state: ValueSetState.Reboot);
        }

        public static Result SetAttribute(string attributeName, string value)
        {
            var retIntf = _SetAttribute(attributeName, value);
            if (retIntf != BiosIntfStatus.SUCCESS)
            {
                var message = $"Failed to set BIOS attribute {attributeName}. Status: {Enum.GetName(typeof(BiosIntfStatus), retIntf)}.";
                _Logger.Error(message);
                return SettingsChangeResult.Fail(FailCode.BiosAttributesOperationFailed, new DisplayableValue<string>(message));
            }

            return SettingsChangeResult.Success(state: ValueSetState.Applied);
        }

        const string CAMERA_VISION_SENSING = "CamVisionSen";

        /// <summary>
        /// The current value is read first and compared ordinally and case-sensitively. An
        /// identical string returns Applied without writing, but "enabled" against "Enabled" still
        /// goes on to set. An attribute with no case below returns null.
        /// </summary>
        public static Result SetBiosAttribute(BiosAttributeName attribute, string value)
        {
            Result result = null;

            if (string.Equals(GetBiosAttribute(attribute), value))
            {
                return SettingsChangeResult.Success(state: ValueSetState.Applied);
            }
            switch (attribute)
            {
                case BiosAttributeName.HyperThreading:
                    result = SetToken(StringToBool(value) ? DaTokenId.EnableHyperThreading : DaTokenId.DisableHyperThreading);
                    break;
                case BiosAttributeName.NUMA:
                    result = SetToken(StringToBool(value) ? DaTokenId.EnableNuma : DaTokenId.DisableNuma);
                    break;
                case BiosAttributeName.TurboBoost:
                    result = SetToken(StringToBool(value) ? DaTokenId.EnableTurboBoost : DaTokenId.DisableTurboBoost);
                    break;
                case BiosAttributeName.CameraVisionSensing:
                    result = SetAttribute(CAMERA_VISION_SENSING, value);
                    break;
                case BiosAttributeName.CpuCore:
                    // Example: "4" is a number and names CpuCore_4, so that token is set. "3" has
                    // no CpuCore_3, and "CoresAll" is not a number, so both of these fall back to
                    // CpuCore_CoresAll.
                    if (_LegacyBiosPlatform)
                    {
                        DaTokenId tokenId;
                        var isNumber = int.TryParse(value, out _);
                        var success = Enum.TryParse(LEGACY_CPU_CORE_TAG + value, out tokenId);
                        result = isNumber && success ? SetToken(tokenId) : SetToken(DaTokenId.CpuCore_CoresAll);
                    }
                    else
                    {
                        // Example: CoresAll is written as 0 and "8" writes 8. Non-numeric text
                        // makes Convert.ToUInt16 throw FormatException, and values above 65535
                        // make it throw OverflowException, instead of returning a failed Result.
                        result = SetToken(DaTokenId.CpuCore, value == CORES_ALL ? (ushort)0 : Convert.ToUInt16(value));
                    }
                    break;
                default:
                    break;
            }

            return result;
        }

        public static string GetBiosAttribute(BiosAttributeName attribute)
        {
            string result = null;
            switch (attribute)
            {
                case BiosAttributeName.HyperThreading:
                    result = BoolToString(IsSet(DaTokenId.EnableHyperThreading));
                    break;
                case BiosAttributeName.NUMA:
                    result = BoolToString(IsSet(DaTokenId.EnableNuma));
                    break;
                case BiosAttributeName.TurboBoost:
                    result = BoolToString(IsSet(DaTokenId.EnableTurboBoost));
                    break;
                case BiosAttributeName.CameraVisionSensing:
                    result = GetAttribute(CAMERA_VISION_SENSING);
                    break;
                case BiosAttributeName.CpuCore:
                    if (_LegacyBiosPlatform)
                    {
                        // Scans the values in their numeric order and returns the first numeric
                        // one whose legacy token is set, so with CpuCore_2 and CpuCore_8 both set
                        // the result is "2". The entry "CoresAll" never parses as a number. When
                        // nothing is set, or the list is null, the result is CoresAll.
                        result = SupportedCpuCoreValues?.FirstOrDefault(v => int.TryParse(v, out _) && Enum.TryParse(LEGACY_CPU_CORE_TAG + v, out DaTokenId legacyId) && IsSet(legacyId)) ?? CORES_ALL;
                        break;
                    }
                    // The legacy branch has already broken out, so this read always uses the
                    // CpuCore token. Its cbRes2 holds the count: 0 or an unreadable token gives
                    // CoresAll, and 6 gives "6".
                    var token = GetToken(_LegacyBiosPlatform ? DaTokenId.CpuCore_CoresAll : DaTokenId.CpuCore);
                    result = token == null || token.Value.cbRes2 == 0u ? CORES_ALL : Convert.ToString(token.Value.cbRes2);
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// For most attributes one successful read means the attribute is supported. For CpuCore
        /// the probe also sets the legacy flag and rebuilds SupportedCpuCoreValues.
        /// </summary>
        public static bool IsBiosAttributeSupported(BiosAttributeName attribute)
        {
            bool result = false;
            switch (attribute)
            {
                case BiosAttributeName.HyperThreading:
                    result = (GetToken(DaTokenId.EnableHyperThreading) != null);
                    break;
                case BiosAttributeName.NUMA:
                    result = (GetToken(DaTokenId.EnableNuma) != null);
                    break;
                case BiosAttributeName.TurboBoost:
                    result = (GetToken(DaTokenId.EnableTurboBoost) != null);
                    break;
                case BiosAttributeName.CameraVisionSensing:
                    result = (GetAttribute(CAMERA_VISION_SENSING) != null);
                    break;
                case BiosAttributeName.CpuCore:
                    var token = GetToken(DaTokenId.CpuCore);
                    var coreValues = new List<string>();
                    // If CpuCore_CoresAll is also unreadable, the method returns false and leaves
                    // the flag and the value list unchanged.
                    if (token == null)
                    {
                        if (GetToken(DaTokenId.CpuCore_CoresAll) == null)
                        {
                            return false;
                        }

                        _LegacyBiosPlatform = true;
                        _Logger.Info("Use legacy token to support CpuCore");
                        // Every DaTokenId name starting with CpuCore_ is read, CpuCore_CoresAll
                        // included, and each readable one contributes its suffix. The bare name
                        // CpuCore has no underscore, so it is skipped.
                        var tokenIds = Enum.GetValues(typeof(DaTokenId));
                        foreach (DaTokenId item in tokenIds)
                        {
                            var tokenName = item.ToString();
                            if (tokenName.StartsWith(LEGACY_CPU_CORE_TAG))
                            {
                                if (GetToken(item) != null)
                                {
                                    coreValues.Add(tokenName.Substring(LEGACY_CPU_CORE_TAG.Length));
                                }
                            }
                        }

                        // Numeric suffixes are compared as numbers, so "10" follows "2". Any pair
                        // that includes a non-number falls back to an invariant string comparison.
                        coreValues.Sort((a, b) =>
                        {
                            return int.TryParse(a, out var intValueOfA) && int.TryParse(b, out var intValueOfB)
                                ? intValueOfA.CompareTo(intValueOfB)
                                : string.Compare(a, b, StringComparison.InvariantCulture);
                        });
                    }
                    else
                    {
                        // cbRes4 gives the highest count. For example, 4 yields 1, 2, 3, 4 and
                        // then CoresAll, while 0 leaves only CoresAll.
                        var maxCore = token.Value.cbRes4;
                        for (uint i = 1; i <= maxCore; i++)
                        {
                            coreValues.Add(Convert.ToString(i));
                        }

                        coreValues.Add(CORES_ALL);
                    }

                    SupportedCpuCoreValues = coreValues.ToArray();
                    result = true;
                    break;
                default:
                    break;
            }
            return result;
        }
    }
    #pragma warning restore CA1064
    #pragma warning restore CA1307
    #pragma warning restore CA1707
}
