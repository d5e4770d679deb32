// Stands in for the vendor's AnalyticsDataAcess.AnalyticsDataAcess: reads the machine record of the ExpressConnect activity
// database (%ProgramData%\RivetNetworks\ExpressConnect\ActivityLog\ActivityLog.db). The ExpressConnect service's stand-in
// (stubs/ExpressConnect) keeps that database as lines "Name=Value"; each call reads the file, and a missing file or
// record fails as the vendor's reader does when the service has not made its database.
using System;
using System.IO;
using System.Linq;

namespace AnalyticsDataAcess
{
    public sealed class AnalyticsDataAcess : IAnalyticsDataAcess
    {
        private readonly string _Path;

        public AnalyticsDataAcess(string dbPath)
        {
            _Path = dbPath;
        }

        public IMachineData GetMachineData()
        {
            var record = File.ReadAllLines(_Path)
                .Select(line => line.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0], pair => pair[1]);
            if (!record.ContainsKey("GUID"))
            {
                throw new InvalidDataException("No machine record in " + _Path);
            }

            return new MachineData(record["GUID"], Value(record, "Country"), Value(record, "SystemModel"), Value(record, "SystemManufacturer"));
        }

        public void Dispose()
        {
        }

        private static string Value(System.Collections.Generic.Dictionary<string, string> record, string name)
        {
            return record.TryGetValue(name, out string value) ? value : string.Empty;
        }

        private sealed class MachineData : IMachineData
        {
            public MachineData(string guid, string country, string systemModel, string systemManufacturer)
            {
                GUID = guid;
                Country = country;
                SystemModel = systemModel;
                SystemManufacturer = systemManufacturer;
            }

            public string GUID { get; }

            public string Country { get; }

            public string SystemModel { get; }

            public string SystemManufacturer { get; }
        }
    }
}
