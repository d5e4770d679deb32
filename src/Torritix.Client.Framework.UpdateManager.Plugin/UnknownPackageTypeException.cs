/*
 * Exception for a package type that has no installer. The installation factory throws it for zip
 * files, and the helper's install loop catches it by type, logs an unsupported-package error and
 * goes on to the next item.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    [Serializable]
    internal class UnknownPackageTypeException : Exception
    {
        public UnknownPackageTypeException()
        {
        }

        public UnknownPackageTypeException(string message) : base(message)
        {
        }

        public UnknownPackageTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected UnknownPackageTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
