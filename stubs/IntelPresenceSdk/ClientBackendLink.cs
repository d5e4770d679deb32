// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// ClientBackendLink: the application's link to the Intel service. The service's settings are kept, as the service keeps
// them across the application's restarts, in the file <assembly name>.Settings of the temporary folder (or the file that
// INTEL_SDK_SETTINGS names), per feature and access type (Global, Local, ...; PersistedOnly reads the Global ones): an
// option set is what the next get returns; unset options have the
// Intel defaults. Events: a file dropped in the event folder (<assembly name>.Events beside this assembly, or the folder
// that INTEL_SDK_EVENTS names; write it under another name and rename it) is delivered to every link once and removed.
// Its one line is "<FeatureType> <EventType>" for a feature event, "<FeatureType> Error <ErrorType> <description>" for an
// error; a file naming a feature, event or error that the SDK does not have is removed and refused (a line on the standard
// error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;

#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class ClientBackendLink
    {
        private static readonly string _SettingsFile = Environment.GetEnvironmentVariable("INTEL_SDK_SETTINGS") ?? Path.Combine(Path.GetTempPath(), typeof(ClientBackendLink).Assembly.GetName().Name + ".Settings");
        private static readonly Dictionary<string, FeatureSetting> _Settings = Load();
        private static readonly List<ClientBackendLink> _Links = new List<ClientBackendLink>();
        private static readonly Timer _EventTimer = new Timer(_ => DeliverEvents(), null, 1000, 1000);
        private readonly IFeatureCallback _ApplicationCallback;

        public ClientBackendLink(IFeatureCallback applicationCallback)
        {
            _ApplicationCallback = applicationCallback;
            lock (_Links)
            {
                _Links.Add(this);
            }
        }

        public Task<FeatureSetting> GetOptions(FeatureType featureType)
        {
            return GetOptions(featureType, SettingsAccessType.Global);
        }

        public Task<FeatureSetting> GetOptions(FeatureType featureType, SettingsAccessType settingsAccessType)
        {
            lock (_Settings)
            {
                return Task.FromResult(Find(featureType, settingsAccessType).Copy());
            }
        }

        public Task SetOption(FeatureType featureType, FeatureProperty property, object propertyValue, SettingsAccessType settingsAccessType)
        {
            lock (_Settings)
            {
                Find(featureType, settingsAccessType).Values[property] = propertyValue;
                using (FileStream stream = File.Create(_SettingsFile))
                {
                    new BinaryFormatter().Serialize(stream, _Settings.ToDictionary(setting => setting.Key, setting => setting.Value.Values));
                }
            }

            return Task.FromResult(true);
        }

        public void Enable(FeatureType featureType)
        {
            SetOption(featureType, FeatureProperty.FeatureEnabled, true, SettingsAccessType.Global);
            _ApplicationCallback.OnSuccess(featureType, FeatureSetting.EnableResponse);
        }

        public void Disable(FeatureType featureType)
        {
            SetOption(featureType, FeatureProperty.FeatureEnabled, false, SettingsAccessType.Global);
            _ApplicationCallback.OnSuccess(featureType, FeatureSetting.DisableResponse);
        }

        private static Dictionary<string, FeatureSetting> Load()
        {
            var settings = new Dictionary<string, FeatureSetting>();
            if (File.Exists(_SettingsFile))
            {
                using (FileStream stream = File.OpenRead(_SettingsFile))
                {
                    foreach (var saved in (Dictionary<string, Dictionary<FeatureProperty, object>>)new BinaryFormatter().Deserialize(stream))
                    {
                        FeatureSetting setting = FeatureSetting.Create((FeatureType)Enum.Parse(typeof(FeatureType), saved.Key.Split('/')[0]));
                        foreach (var value in saved.Value)
                        {
                            setting.Values[value.Key] = value.Value;
                        }

                        settings[saved.Key] = setting;
                    }
                }
            }

            return settings;
        }

        private static FeatureSetting Find(FeatureType featureType, SettingsAccessType settingsAccessType)
        {
#if CONTEXT_SENSING
            settingsAccessType = settingsAccessType == SettingsAccessType.PersistedOnly ? SettingsAccessType.Global : settingsAccessType;
#endif
            string key = featureType + "/" + settingsAccessType;
            if (!_Settings.TryGetValue(key, out FeatureSetting setting))
            {
                setting = FeatureSetting.Create(featureType);
                _Settings[key] = setting;
            }

            return setting;
        }

        private static void DeliverEvents()
        {
            string folder = Environment.GetEnvironmentVariable("INTEL_SDK_EVENTS");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetDirectoryName(typeof(ClientBackendLink).Assembly.Location), typeof(ClientBackendLink).Assembly.GetName().Name + ".Events");
            }

            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(folder).OrderBy(name => name))
            {
                string[] words = File.ReadAllText(file).Trim().Split(new[] { ' ' }, 4);
                File.Delete(file);
                if (words.Length < 2 || !Enum.IsDefined(typeof(FeatureType), words[0])
                    || !(words[1] == "Error" ? words.Length > 2 && Enum.IsDefined(typeof(ErrorType), words[2]) : Enum.IsDefined(typeof(EventType), words[1])))
                {
                    Console.Error.WriteLine($"Intel SDK: event file {file} refused, no such feature or event: {string.Join(" ", words)}");
                    continue;
                }

                FeatureType featureType = (FeatureType)Enum.Parse(typeof(FeatureType), words[0]);
                ClientBackendLink[] links;
                lock (_Links)
                {
                    links = _Links.ToArray();
                }

                foreach (ClientBackendLink link in links)
                {
                    if (words[1] == "Error")
                    {
                        link._ApplicationCallback.OnError(featureType, new Error((ErrorType)Enum.Parse(typeof(ErrorType), words[2]), words.Length > 3 ? words[3] : string.Empty));
                    }
                    else
                    {
                        link._ApplicationCallback.OnEvent(featureType, (EventType)Enum.Parse(typeof(EventType), words[1]), null);
                    }
                }
            }
        }
    }
}
