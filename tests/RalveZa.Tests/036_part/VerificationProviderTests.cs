using System;
using System.Diagnostics;
using System.IO;
using System.Security.Authentication;
using Torritix.Enterprise.Client.Framework;
using Torritix.Obviria.Verification;
using Xunit;

namespace RalveZa.Tests.Part036
{
    public class VerificationProviderTests : IDisposable
    {
        readonly string _Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose() => Directory.Delete(_Folder, true);

        string StandIn(string name, bool signed)
        {
            string path = Path.Combine(_Folder, name);
            File.WriteAllBytes(path, new byte[] { 0x4D, 0x5A, 0x90, 0x00, 0x03, 0x00, 0x00, 0x00 });
            if (signed)
            {
                // Signed as the build signs stand-in binaries.
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "stubs/signing/sign.sh")))
                {
                    folder = Path.GetDirectoryName(folder.TrimEnd('/'));
                }
                using (Process sign = Process.Start(new ProcessStartInfo("sh", $"\"{folder}/stubs/signing/sign.sh\" \"{path}\"") { UseShellExecute = false }))
                {
                    sign.WaitForExit();
                    Assert.Equal(0, sign.ExitCode);
                }
            }
            return path;
        }

        [Fact]
        public void UnmanagedDllReferenceAcceptsAStandInSignedByTheBuild()
        {
            new UnmanagedDllReference(StandIn("Vendor.dll", true)).Dispose();
        }

        [Fact]
        public void UnmanagedDllReferenceRefusesTheSignedStandInOnceOneByteChanges()
        {
            string path = StandIn("Vendor.dll", true);
            byte[] bytes = File.ReadAllBytes(path);
            bytes[2] ^= 1;
            File.WriteAllBytes(path, bytes);

            Assert.Throws<AuthenticationException>(() => new UnmanagedDllReference(path));
        }

        [Fact]
        public void VerifyHashComparesTheFileHashIgnoringCase()
        {
            string path = StandIn("Config.xml", false);

            Assert.True(VerificationProvider.VerifyHash(path, "2E383FDDF78D1ACC795830F56B4EC6464E408C418E67ADD6FA4C017AFA618963", HashType.SHA256));
            Assert.False(VerificationProvider.VerifyHash(path, "86ed2dd9dbc2ad4bbca3a5a1bdb226cc", HashType.MD5));
        }

        [Fact]
        public void VerifyHashRefusesAMissingFile()
        {
            Assert.Throws<ArgumentException>(() => VerificationProvider.VerifyHash(Path.Combine(_Folder, "missing"), "00", HashType.SHA1));
        }
    }
}
