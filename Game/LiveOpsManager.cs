/*
 * Requests normal event data, reports IAP clicks and buys tagged with the event id of the matching
 * product, and loads remote sprites. Event ids come from a lazily created normal controller, the
 * same object the SDK callback feeds.
 */
using UnityEngine;
using UnityEngine.UI;
using Valdedor.LiveOps;
using Valdedor.LiveOps.Entity;

public class LiveOpsManager : Yodo1Singleton<LiveOpsManager>
{
    /// <summary>
    /// 普通活动控制器
    /// </summary>
    private LiveOpsNormalController _normalController;
    public LiveOpsNormalController normalController
    {
        get
        {
            // Created on first access, so callbacks and lookups share one instance.
            if (_normalController == null)
            {
                _normalController = LiveOpsNormalController.Create();
            }
            return _normalController;
        }
    }

    public void PullLiveOpsData()
	{
		LiveOpsSDK.Instance.RequestNormalEventData();
	}

	public void RequestVipEventData()
	{
	}

	public void IAPClick(string productId)
	{
		string eventId = GetEventId(productId);
		// An unknown product, or no event data yet, gives an empty id, and nothing is reported.
		if (string.IsNullOrEmpty(eventId))
		{
			return;
		}
		LiveOpsSDK.Instance.LiveOpsIAPClickEvent(eventId, productId, "1");
	}

	public void IAPBuy(string productId)
	{
		string eventId = GetEventId(productId);
		if (string.IsNullOrEmpty(eventId))
		{
			return;
		}
		LiveOpsSDK.Instance.LiveOpsIAPBuyEvent(eventId, productId, "1");
	}

    public void LoadDynamicSprite(Image refreshImage, string url, string md5)
	{
        DynamicSprite.LoadDynamicSprite(refreshImage, url, md5);
	}

	private string GetEventId(string productId)
	{
        string eventId = normalController.GetEventId(productId);
        if (!string.IsNullOrEmpty(eventId))
		{
			return eventId;
		}

		return string.Empty;
	}
}
