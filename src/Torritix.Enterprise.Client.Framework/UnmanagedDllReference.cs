/*
 * Keeps a native library file open read-only for as long as the object lives. FileShare.Read lets
 * other openers read the file but not write it. If the signature check fails, the stream is closed
 * and AuthenticationException is thrown.
 */
using System;
using System.IO;
using System.Security.Authentication;
using Torritix.Obviria.Verification;

namespace Torritix.Enterprise.Client.Framework
{
    public sealed class UnmanagedDllReference : IDisposable
    {
        private readonly FileStream _FileStream;

        public UnmanagedDllReference(string pathName)
        {
            _FileStream = File.Open(pathName, FileMode.Open, FileAccess.Read, FileShare.Read);

            if (!VerificationProvider.IsTorritixSigned(_FileStream.Name))
            {
                _FileStream.Dispose();
                throw new AuthenticationException($"No valid signature found for \"{pathName}\"");
            }
        }

        public void Dispose()
        {
            _FileStream.Dispose();
        }
    }
}
