/*
 * Implements the AdProvider contract with stubs only. Availability checks return false, show and
 * fetch calls do nothing, and the name is reported as AppLovin.
 */
using UnityEngine;
using DalvozoAds;

/// <summary>
/// Inactive provider: nothing is ever reported available, so show calls never happen through this
/// adapter.
/// </summary>
public class AdProvider_AppLovin : AdProvider
{
	
	DalvozoAds.AdListener InterstitialCallback;
	DalvozoAds.AdListener RewardedVideoCallback;
	
    // ad provider functions
    public AdProvider_AppLovin(){}
    
    public void Initialise() {

		
 	}
	
    public void Update(){}
	
	/// <summary>
	/// Stores the listener that AdCallback forwards events to; a later call replaces the earlier
	/// one.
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
    }
	public bool IsInterstitialAvailable() {
        return false;
    }
	public void ShowInterstitial() {
    }
	
	public void FetchInterstitial() {
    }
		
	/// <summary>
	/// Delegates to ShowIncentivised, whose body is empty here, so running the test suite displays
	/// nothing.
	/// </summary>
	public void TestSuite() {
        ShowIncentivised();
    }

	public bool IsPromoAvailable(string name)
    {
        return false;
    }

    public void ShowPromo(string name)
    {
    }
	
	    
    public string GetProviderName() {
        return "AppLovin";
    }
	
	/// <summary>
	/// Passes state and tag unchanged to the rewarded-video listener, or drops them when no
	/// listener has been set.
	/// </summary>
	private void AdCallback(string state, string tag) {
            if (RewardedVideoCallback != null) {
                RewardedVideoCallback(state, tag);
            }
        }
		
}
