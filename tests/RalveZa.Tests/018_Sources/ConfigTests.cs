using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using RalveZa.PluginSources;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Configuration.Transform;
using Torritix.Obviria.FrameworkCore.IO;
using Torritix.Obviria.FrameworkCore.Serialization;
using Xunit;

namespace RalveZa.Tests.Sources
{
    public class ConfigTests
    {
        public enum Persona { None, Marathon }

        public sealed class Meta : ConfigMetadata
        {
            public string Description;
            public string[] Values;
            public bool IsLocked;

            public override void Serialize(ISelfSerializer w)
            {
                w.Write(nameof(Description), Description);
                w.Write(nameof(Values), Values, Entry.Write);
                w.Write(nameof(IsLocked), IsLocked);
            }

            public override void Deserialize(ISelfDeserializer r)
            {
                Description = r.ReadString(nameof(Description));
                Values = r.ReadCollection(nameof(Values), () => new List<string>(), Entry.ReadString)?.ToArray();
                IsLocked = r.ReadBoolean(nameof(IsLocked));
            }
        }

        // One class per storage under test: a configuration class is bound to one selector at a time.
        sealed class Settings<TStorage> : Config<Settings<TStorage>>
        {
            public static ConfigValue<int> Count { get => Get(7); set => Set(value); }
            public static ConfigValue<Persona> Mode { get => Get(Persona.None, "persona"); set => Set(value, "persona"); }
            public static ConfigValue<string[]> Names { get => Get(new[] { "a" }); set => Set(value); }
            public static ConfigItem<bool> State => Get(true, new Meta { Description = "default" },
                new ConfigValidator<ConfigValue<bool>>(typeof(string), value => value ? "ok" : (object)42));

            internal sealed class Nested : Config<Nested>
            {
                public static ConfigValue<DateTime> When { get => Get(DateTime.MinValue); set => Set(value); }
            }
        }

        sealed class Selected : Config<Selected>
        {
            public static ConfigValue<int> Count { get => Get(7); set => Set(value); }
        }

        static string TempFile(string content = null)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");
            if (content != null)
            {
                File.WriteAllText(path, content);
            }
            return path;
        }

        static void RoundTrip<TStorage>(Func<ConfigStorage> newStorage)
        {
            void Configure() => ConfigManager.Configure(typeof(Settings<TStorage>), new FirstReadLastWriteSelector(newStorage()), true);
            DateTime when = new DateTime(2026, 1, 2, 3, 4, 5);

            Configure();
            Assert.Equal(7, (int)Settings<TStorage>.Count);
            Settings<TStorage>.Count = 3;
            Settings<TStorage>.Mode = Persona.Marathon;
            Settings<TStorage>.Names = new[] { "x", "y" };
            Settings<TStorage>.Nested.When = when;
            Settings<TStorage>.State.Value = false;
            Config<Settings<TStorage>>.SetMetadata(new Path<Dot>("State"), new Meta { Description = "kept", Values = new[] { "True", "False" }, IsLocked = true });

            Configure();
            Assert.Equal(3, (int)Settings<TStorage>.Count);
            Assert.Equal("Marathon", Settings<TStorage>.Mode.ToString());
            Assert.Equal(new[] { "x", "y" }, (string[])Settings<TStorage>.Names);
            Assert.Equal(when, (DateTime)Settings<TStorage>.Nested.When);
            Assert.False(Settings<TStorage>.State.GetValue());
            Meta meta = (Meta)Config<Settings<TStorage>>.GetMetadata(new Path<Dot>("State"));
            Assert.Equal(("kept", "True,False", true), (meta.Description, string.Join(",", meta.Values), meta.IsLocked));

            Settings<TStorage>.Count = ConfigValue<int>.Default;
            Configure();
            Assert.Equal(7, (int)Settings<TStorage>.Count);
        }

        [Fact]
        public void ConfigWithDefaultsRoundTripsThroughXmlFileStorage()
        {
            string path = TempFile();
            try
            {
                RoundTrip<XmlFileStorage>(() => new XmlFileStorage(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigWithDefaultsRoundTripsThroughRegistryStorage()
        {
            string key = @"Software\RalveZaTests\" + Guid.NewGuid();
            try
            {
                RoundTrip<RegistryStorage>(() => new RegistryStorage(@"HKEY_CURRENT_USER\" + key + @"\"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void SetValueFromOutsideStoresOnlyWhatTheItemCheckAccepts()
        {
            Assert.Equal(42, Config<Settings<object>>.SetValue(new Path<Dot>("State"), "False"));
            Assert.True(Settings<object>.State.GetValue());
            Assert.Equal("ok", Config<Settings<object>>.SetValue(new Path<Dot>("State"), true));
            Assert.False(Config<Settings<object>>.Exists(new Path<Dot>("Nested.Missing")));
            Assert.Equal(DateTime.MinValue, Config<Settings<object>>.GetValue(new Path<Dot>("Nested.When")));
        }

        [Fact]
        public void FirstReadLastWriteSelectorReadsFirstAndWritesLast()
        {
            string first = TempFile("<Configuration><Group Name=\"Selected\"><Property Name=\"Count\"><Value>1</Value></Property></Group></Configuration>");
            string last = TempFile();
            try
            {
                ConfigManager.Configure(typeof(Selected), new FirstReadLastWriteSelector(new XmlFileStorage(first), new XmlFileStorage(last)), true);
                Assert.Equal(1, (int)Selected.Count);

                Selected.Count = 5;
                Assert.Equal(1, (int)Selected.Count);
                Assert.Contains("<Value>1</Value>", File.ReadAllText(first));

                ConfigManager.Configure(typeof(Selected), new FirstReadLastWriteSelector(new XmlFileStorage(last)), true);
                Assert.Equal(5, (int)Selected.Count);
            }
            finally
            {
                File.Delete(first);
                File.Delete(last);
            }
        }

        [Fact]
        public void XmlImporterLoadsAPluginsAppConfigFile()
        {
            const string xml = "<Configuration configVersion=\"1.0\"><Group Name=\"Plugins\">" +
                               "<Property Name=\"Unlicensed\"><ValueList><Value>IAnalytics</Value><Value>IBattery</Value></ValueList></Property>" +
                               "<Property Name=\"Blocked\"><Value>IBattery</Value></Property></Group></Configuration>";
            Plugins.Licensed = new[] { "stale" };

            ConfigManager.ResetAll(typeof(Plugins), true);
            ConfigManager.Import(typeof(Plugins), new XmlImporter(new MemoryStream(Encoding.UTF8.GetBytes(xml)), false), true);

            Assert.Equal(new[] { "IAnalytics", "IBattery" }, (string[])Plugins.Unlicensed);
            Assert.Equal(new[] { "IBattery" }, (string[])Plugins.Blocked);
            Assert.Empty((string[])Plugins.Licensed);
        }
    }
}
