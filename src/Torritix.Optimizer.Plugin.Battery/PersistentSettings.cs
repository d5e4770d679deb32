/*
 * Exposes the battery plugin's stored values as static ConfigValue properties on a
 * Config<PersistentSettings> subclass, each reading through Get with an argument and writing
 * through Set. It holds timestamps, the last raw and processed BMU data, and per-table previous
 * data and differences. BmuDataTransform.GetTableDiffs writes Batman3Version each time it gets
 * past its first check.
 */
using System;
using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.Battery
{
    public sealed class PersistentSettings : Config<PersistentSettings>
    {
        public static ConfigValue<DateTime> LastBmuReadTime
        {
            // The Get argument is computed on every read, so it is fifteen days before the moment
            // of reading, not a fixed instant.
            get => Get<DateTime>(DateTime.Now.AddDays(-15));
            set => Set(value);
        }

        public static ConfigValue<DateTime> BatteryTestFileReadTime
        {
            // Unlike the other two timestamps, this one passes the current time to Get.
            get => Get<DateTime>(DateTime.Now);
            set => Set(value);
        }

        public static ConfigValue<DateTime> LastProcessTime
        {
            get => Get<DateTime>(DateTime.Now.AddDays(-15));
            set => Set(value);
        }

        public static ConfigValue<string> OldTable5Data
        {
            // Every string property here passes an empty string to Get.
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastRawBMUData
        {
           get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUDataProcessed
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        /// <summary>
        /// Eight difference strings named 1, 2, 3a, 3b, 4a, 4b, 5 and 6, the same count as the
        /// tables BmuRawDataProcessing produces. The LastBMUTable properties below use the same
        /// eight names.
        /// </summary>
        public static ConfigValue<string> BMUTable1Diffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }
        
        public static ConfigValue<string> BMUTable2Diffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> BMUTable3aDiffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> BMUTable3bDiffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> BMUTable4aDiffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> BMUTable4bDiffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> BMUTable5Diffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> BMUTable6Diffs
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable1Data
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable2Data
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable3aData
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable3bData
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable4aData
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable4bData
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable5Data
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> LastBMUTable6Data
        {
            get => Get(String.Empty);
            set => Set(value);
        }

        public static ConfigValue<string> Batman3Version
        {
            // Passes "1" to Get. GetTableDiffs stores the parsed version as text, which can be
            // "1", "2" or "-1" because only a version of 1 is ever rewritten to 2.
            get => Get("1");
            set => Set(value);
        }
    }
}
