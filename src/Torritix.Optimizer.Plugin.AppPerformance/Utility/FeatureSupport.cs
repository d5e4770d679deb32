/*
 * Reports which optimization features this machine supports, based on a system model that is read
 * once when the class is first used. The static constructor logs that model and the SKU.
 * IsAiBasedOptimizationSupported decides per policy type, while
 * IsProfileBasedOptimizationSupported depends on the model alone.
 */
using Torritix.Obviria.Logger;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using System;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    internal sealed class FeatureSupport
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(FeatureSupport));
        private static readonly LorveVan.SystemModel? _SystemModel = SystemInfo.GetSystemModel();
        private static readonly string _SystemSKU = SystemInfo.GetSystemSKU();

        static FeatureSupport()
        {
            _Logger.Info($"FeatureSupport: System model is {Enum.GetName(typeof(LorveVan.SystemModel), _SystemModel)}. " +
                         $"SKU is {_SystemSKU}.");
        }

        public static bool IsAiBasedOptimizationSupported(PolicyType policyType)
        {
            switch (policyType)
            {
                case PolicyType.Unknown:
                    return false;

                case PolicyType.Storage:
                    return _SystemModel == LorveVan.SystemModel.QUATRO;

                // Anywhere, and any policy type not listed above, counts as supported on every
                // model; among the listed types, only Storage depends on the model.
                case PolicyType.Anywhere:
                default:
                    return true;
            }
        }

        public static bool IsProfileBasedOptimizationSupported()
        {
            return _SystemModel == LorveVan.SystemModel.QUATRO;
        }
    }
} // RalveZa.Plugin.AppPerformance.Utility
