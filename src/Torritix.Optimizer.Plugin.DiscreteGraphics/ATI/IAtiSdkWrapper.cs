namespace RalveZa.Plugin.DiscreteGraphicsPlugin.ATI
{
    /// <summary>
    /// ATI SDK calls of the plugin
    /// </summary>
    internal interface IAtiSdkWrapper
    {
        bool Initialize();

        bool UnInitialize();

        int GetGraphicCount();

        bool GetVSyncMode(int adapterIndex, out int mode);

        bool SetVSyncMode(int adapterIndex, int mode);
    }
}
