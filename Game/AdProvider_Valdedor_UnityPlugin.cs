/*
 * Bridges the AdProvider contract to the Yodo1Control component held by Game.Instance. Initialise
 * must run first, because it registers this object's two receivers as the component's interstitial
 * and reward-video delegates. Readiness checks and show calls go straight to Yodo1Control's static
 * methods, and fetch calls do nothing here. Events from the component come back through the
 * receivers, which forward them to the listeners set by the game, adding this provider's name as
 * the tag.
 */
using UnityEngine;
using DalvozoAds;

public class AdProvider_Valdedor_UnityPlugin : AdProvider
{
	/// <summary>
	/// Sent as the tag with every forwarded event and also returned by GetProviderName.
	/// </summary>
	const string providerName = "Valdedor_UnityPlugin";
	
	DalvozoAds.AdListener RewardedVideoCallback;
	DalvozoAds.AdListener RewardedInterstitialCallback;

    // ad provider functions
    public AdProvider_Valdedor_UnityPlugin(){}
    
    public void Initialise() {
		// Without these two assignments, events from Yodo1Control would never reach the receivers
		// below or the game's listeners.
		Game.Instance.yodo1Control.yodo1InterstitialAdDelegate = InterstitialCallback;
        Game.Instance.yodo1Control.yodo1RewardVideoDelegate = VideoCallback;
	}
	
    public void Update(){}
	
	public void SetIncentivisedDisplayListener(DalvozoAds.AdListener listener) {
       		RewardedVideoCallback = listener;
    	}
	public bool IsIncentivisedAvailable() {
        return Yodo1Control.VideoIsReady();
    	}
	public void ShowIncentivised() {
        Yodo1Control.ShowVideo();
    	}
	public void FetchIncentivised() {
    	}
	
	
    	public void SetInterstitialDisplayListener(DalvozoAds.AdListener listener) {
	    	RewardedInterstitialCallback = listener;
    	}
	public bool IsInterstitialAvailable() {
        return Yodo1Control.InterstitialIsReady();
    	}
	public void ShowInterstitial() {
        Yodo1Control.ShowInterstitial();
    	}
	public void FetchInterstitial() {
    	}
		
	public void TestSuite() {
    	}

	public bool IsPromoAvailable(string name)
    	{
        	return false;
    	}

    	public void ShowPromo(string name)
    	{
    	}
	
	    
    	public string GetProviderName() {
		return providerName;
  	}

	#region Reciever
	/// <summary>
	/// Drops the event when no interstitial listener is set. Otherwise it passes the event string
	/// with providerName as the tag, so an event from Yodo1Control arrives as (event,
	/// "Valdedor_UnityPlugin").
	/// </summary>
	void InterstitialCallback(string adEvent)
        {
          
            if (RewardedInterstitialCallback == null)
                return;
         
            RewardedInterstitialCallback(adEvent, providerName); 
        }
        /// <summary>
        /// Applies the same relay to reward-video events, using the rewarded-video listener.
        /// </summary>
        void VideoCallback(string adEvent)
        {
            if (RewardedVideoCallback == null)
                return;
         
            RewardedVideoCallback(adEvent, providerName); 
        }
	#endregion
}
