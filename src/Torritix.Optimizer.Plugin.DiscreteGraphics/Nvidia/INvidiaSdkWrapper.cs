namespace RalveZa.Plugin.DiscreteGraphicsPlugin.Nvidia
{
    /// <summary>
    /// Nvidia SDK calls of the plugin
    /// </summary>
    internal interface INvidiaSdkWrapper
    {
        bool Initialize();

        bool UnInitialize();

        int GetGraphicCount();

        bool SetVSyncMode(int mode);

        bool GetVSyncMode(out int mode);

        bool SetPerfMode(int mode);

        bool GetPerfMode(out int mode);
    }
}
