/*
 * Holds a remotely configured gameplay time scale, loaded on first class access and refreshed on
 * each remote settings update.
 */
using UnityEngine;
 
public static class SteppyRemoteSettings 
{
    static SteppyRemoteSettings ()
    {
        HandleSettingChange();
        RemoteSettings.Updated += HandleSettingChange;
    }

    public static float gameplayTimeScale { get; private set; }

    public static void HandleSettingChange ()
    {
        // Falls back to 1 when the key is absent.
        gameplayTimeScale = RemoteSettings.GetFloat("gameplayTimeScale", 1f);
    }
}
