using System;

namespace RalveZa.Contract
{
    public class InvalidContractNameException : Exception
    {
        public InvalidContractNameException() { }

        public InvalidContractNameException(string message) : base(message) { }

        public InvalidContractNameException(string message, Exception innerException) : base(message, innerException) { }
    }
}
