using System;

namespace RalveZa.Contract.Test
{
    /// <summary>
    /// Fixed id; changing the Guid breaks any match against Test1.
    /// </summary>
    public static class TestEvent
    {
        // Event Id for test
        public static readonly Guid Test1 = new Guid("C3F5E7B5-C53C-44FC-8E66-593DDE210F72");
    }
}
