/*
 * Satisfies the AdProvider contract without serving any ads. Listeners are stored, but
 * availability is reported as false, and show, fetch and test calls return at once.
 */
using UnityEngine;
using DalvozoAds;

/// <summary>
/// Inactive provider: availability checks always return false and show calls do nothing.
/// </summary>
public class AdProvider_HeyZap : AdProvider
{
	DalvozoAds.AdListener RewardedVideoCallback;
	DalvozoAds.AdListener InterstitialAdCallback;
	
    // ad provider functions
    public AdProvider_HeyZap(){}
    
    public void Initialise() {
	}
	
    public void Update(){}
	
	/// <summary>
	/// Replaces any earlier rewarded-video listener; OnRewardedVideo reads this field when it
	/// relays an event.
	/// </summary>
	public void SetIncentivisedDisplayListener(DalvozoAds.AdListener listener) {
       RewardedVideoCallback = listener;
    }
	public bool IsIncentivisedAvailable() {
        return false;
    }
	public void ShowIncentivised() {
    }
	public void FetchIncentivised() {
    }
	
	
    public void SetInterstitialDisplayListener(DalvozoAds.AdListener listener) {
	    InterstitialAdCallback = listener;
    }
	public bool IsInterstitialAvailable() {
        return false;
    }
	public void ShowInterstitial() {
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
        return "HeyZap";
    }
	
	/// <summary>
	/// Relays a rewarded-video state and tag to the stored listener, and skips the call when none
	/// is set so a missing listener raises no exception.
	/// </summary>
	void OnRewardedVideo(string state, string tag) {
		if (RewardedVideoCallback != null) {
			RewardedVideoCallback(state, tag);
		}
	}
	
	/// <summary>
	/// Applies the same null-guarded relay to interstitial events, using the separate listener set
	/// by SetInterstitialDisplayListener.
	/// </summary>
	void OnInterstitial(string state, string tag) {
		if (InterstitialAdCallback != null) {
			InterstitialAdCallback(state, tag);
		}
	}
		
}
