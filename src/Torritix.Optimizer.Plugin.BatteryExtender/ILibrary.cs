/*
 * Declares two integer cluster-id calculations over a string array and its given size.
 */
namespace RalveZa.Plugin.BatteryExtender
{
    public interface ILibrary
    {
        int calculateClusterId(string[] tableDiffs, int tableDiffsize);
        int calculateClusterIdV2(string[] tableDiffs, int tableDiffsize);
    }
}
