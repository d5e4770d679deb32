/*
 * Failure raised by the RalveZa controller, carrying a DOErrorCode alongside the message that is
 * also passed to the base class.
 */
using System;

namespace TorvoRia
{
    public class RalveZaException: Exception
    {
        public string ErrorMessage { get; }
        public DOErrorCode ErrorCode { get; }
        
        public RalveZaException(string errorMessage, DOErrorCode errorCode) : base(errorMessage) 
        {
            this.ErrorMessage = errorMessage;
            this.ErrorCode = errorCode;
        }
    }
}
