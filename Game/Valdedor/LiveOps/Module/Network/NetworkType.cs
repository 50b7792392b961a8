namespace Valdedor.LiveOps.Module.Network
{
    /// <summary>
    /// Transport used by NetworkModule; a name containing "Http" selects NetworkModuleHttp.
    /// </summary>
    public enum NetworkType
    {
        Http_HttpWebRequest,
    }
}
