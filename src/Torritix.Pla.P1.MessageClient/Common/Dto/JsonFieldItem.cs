namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// One field of an event message; <see cref="IsJson"/> marks a value that is itself JSON.
    /// </summary>
    public class JsonFieldItem
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public bool IsJson { get; set; }
    }
}
