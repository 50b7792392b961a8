/*
 * Configures and starts the LiveOps SDK once, registering a callback that forwards every
 * normal-event status and its data to the LiveOpsManager's normal controller. Repeated Init calls
 * return early once isInit is set.
 */
using Valdedor.LiveOps;
using Valdedor.LiveOps.Entity;
using Valdedor.LiveOps.Module.Network;
using UnityEngine;

public class LiveOpsDelegateManager : Yodo1Singleton<LiveOpsDelegateManager>
{
    private bool isInit = false;

    public void Init()
    {
        if (isInit)
        {
            return;
        }

        LiveOpsInitConfig initConfig = new LiveOpsInitConfig();
        initConfig.AppKey = "YOUR_LIVEOPS_APP_KEY";
        initConfig.AppVersion = Application.version;
        initConfig.Country = GetCountryCode();
        initConfig.StorePlatform = LiveOpsConstants.StorePlatform.CN;
        initConfig.Channel = Yodo1U3dUtils.GetPublishChannelCode();
        initConfig.Country = "CN";

        Debug.Log("Country : " + initConfig.Country);
        initConfig.networkType = NetworkType.Http_HttpWebRequest;

        LiveOpsSDK.Instance.InitWithConfig(initConfig);
        LiveOpsSDK.Instance.SetNormalDelegate(OnReceiveNormalEventsDeleagate);
        // Set only after the SDK is initialized and the delegate is registered, so a second Init
        // call does nothing.
        isInit = true;
    }

    private void OnReceiveNormalEventsDeleagate(LiveOpsConstants.Event status, LiveOpsData data)
    {
        Debug.Log("OnReceiveNormalEventsDeleagate -> event status = " + status);
        // When no manager instance exists, the event's status and data are dropped.
        if (LiveOpsManager.Instance != null)
        {
            LiveOpsManager.Instance.normalController.OnReceiveEventsDeleagate(status, data);
        }
    }

    private string GetCountryCode()
    {
        return LiveOpsUtils.GetCountryCode();
    }
}
