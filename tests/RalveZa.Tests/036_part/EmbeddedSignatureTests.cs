using System;
using System.Diagnostics;
using System.IO;
using Torritix.Obviria.Verification;
using Xunit;

namespace RalveZa.Tests.Part036
{
    /// <summary>A CAB that carries its signature inside (sign.sh -e), as a CAB downloaded from the configuration site does.</summary>
    public class EmbeddedSignatureTests
    {
        [Fact]
        public void CabSignedInsideIsRefusedOnceOneByteOfItsContentChanges()
        {
            string cab = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cab");
            File.WriteAllBytes(cab, new byte[] { 0x4D, 0x53, 0x43, 0x46, 0x00, 0x00, 0x00, 0x00 });
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/signing/sign.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            using (Process sign = Process.Start(new ProcessStartInfo("sh", $"\"{root}/stubs/signing/sign.sh\" -e \"{cab}\"") { UseShellExecute = false }))
            {
                sign.WaitForExit();
            }
            Assert.True(VerificationProvider.IsTorritixSigned(cab));

            byte[] bytes = File.ReadAllBytes(cab);
            bytes[5] ^= 1;
            File.WriteAllBytes(cab, bytes);

            Assert.False(VerificationProvider.IsTorritixSigned(cab));
            File.Delete(cab);
        }
    }
}
