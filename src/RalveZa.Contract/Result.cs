/*
 * Common base for results; the protected constructor means only subclasses can be created.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract
{
    [DataContract(Name = "Result")]
    [Serializable]
    public class Result
    {
        protected Result()
        {
        }
    }
}
