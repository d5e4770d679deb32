using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Torritix.Client.Framework.AutoUpdate.Plugin
{
    /// <summary>
    /// The release an update manifest offers: its version, the installer (a file beside the manifest on the
    /// update site, its SHA-256 and its arguments) and the file whose version tells the installed one.
    /// </summary>
    [DataContract]
    public class ReleaseManifest
    {
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string ProductFile { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public string Arguments { get; set; }

        public static ReleaseManifest Parse(string json)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (ReleaseManifest)new DataContractJsonSerializer(typeof(ReleaseManifest)).ReadObject(stream);
            }
        }

        /// <summary>
        /// Whether this release is newer than the product file in the folder (no file: nothing installed).
        /// </summary>
        public bool IsNewerThanInstalled(string folder)
        {
            string path = Path.Combine(folder, ProductFile);
            var installed = File.Exists(path) ? new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(path).FileVersion) : new Version(0, 0);
            return new Version(Version) > installed;
        }
    }
}
