using RalveZa.BiosIntf;

namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// A DA command: its class and selector, its input buffer and the parsing of its output buffer.
    /// </summary>
    internal interface IDACommandData
    {
        CommandReturnCode Status { get; set; }

        ushort DAClass { get; }

        ushort DASelector { get; }

        MarshalBiosData AsBiosData();

        void ParseBiosData(MarshalBiosData biosData);
    }
}
