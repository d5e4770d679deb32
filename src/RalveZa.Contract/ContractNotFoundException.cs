using System;

namespace RalveZa.Contract
{
    public class ContractNotFoundException : Exception
    {
        public ContractNotFoundException() { }

        public ContractNotFoundException(string message) : base(message) { }

        public ContractNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
