using UnityEngine;
using UnityEngine.UI;
using System;

using GoogleMobileAds;
using GoogleMobileAds.Api;

/*
 * Uses The Google Mobile Ads Unity Plugin which can be downloaded from here <-- https://github.com/googleads/googleads-mobile-plugin-unity  
 * */
public class GoogleMobileAdsWrapper : MonoBehaviour {
	
	public string ANDROID_TOP_BANNER_ID = "[ANDROID_TOP_BANNER_AD]";
	public string IPHONE_TOP_BANNER_ID = "[IPHONE_TOP_BANNER_AD]";

	public string ANDROID_BOTTOM_BANNER_ID = "[ANDROID_BOTTOM_BANNER_AD]";
	public string IPHONE_BOTTOM_BANNER_ID = "[IPHONE_BOTTOM_BANNER_AD]";
	
	public string ANDROID_ADMOB_INTERSTIATIAL_ID = "[ANDROID_INTERSTIATIAL_AD]";
	public string IPHONE_ADMOB_INTERSTIATIAL_ID = "[IPHONE_INTERSTIATIAL_AD]";

	private BannerView bannerViewTop;
	private BannerView bannerViewBottom;
	private InterstitialAd interstitial;

	[HideInInspector]
	private bool IsInterstisialsAdReady = false;

	public bool preFetchAds = true;

	private static string outputMessage = string.Empty;	
	public static GoogleMobileAdsWrapper Instance;

	public static string OutputMessage
	{
		set { outputMessage = value; }
	}

	void Awake()
	{
		if(Instance) {
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad (this);
	}


	// Use this for initialization
	void Start() {
		if (preFetchAds) {
			RequestInterstitial ();
			RequestBottomBanner ();
		}
	}

	private void RequestTopBanner()
	{
		#if UNITY_ANDROID
		string adUnitId = ANDROID_TOP_BANNER_ID;
		#elif UNITY_IPHONE
		string adUnitId = IPHONE_TOP_BANNER_ID;
		#else
		string adUnitId = IPHONE_TOP_BANNER_ID;
		#endif

		// Create a smart banner at the top of the screen.
		bannerViewTop = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Top);

		// Register for ad events.
		bannerViewTop.OnAdLoaded += HandleAdLoaded;
		bannerViewTop.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerViewTop.OnAdOpening += HandleAdOpened;
		bannerViewTop.OnAdClosed += HandleAdClosed;
		bannerViewTop.OnAdLeavingApplication += HandleAdLeftApplication;

		// Load a banner ad.
		bannerViewTop.LoadAd (createAdRequest ());
	}

	private void RequestBottomBanner()
	{
		#if UNITY_ANDROID
		string adUnitId = ANDROID_BOTTOM_BANNER_ID;
		#elif UNITY_IPHONE
		string adUnitId = IPHONE_BOTTOM_BANNER_ID;
		#else
		string adUnitId = IPHONE_BOTTOM_BANNER_ID;
		#endif

		// Create a smart banner at the bottom of the screen.
		bannerViewBottom = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

		// Register for ad events.
		bannerViewBottom.OnAdLoaded += HandleAdLoaded;
		bannerViewBottom.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerViewBottom.OnAdOpening += HandleAdOpened;
		bannerViewBottom.OnAdClosed += HandleAdClosed;
		bannerViewBottom.OnAdLeavingApplication += HandleAdLeftApplication;

		// Load a banner ad.
		bannerViewBottom.LoadAd (createAdRequest ());
	}

	public void RequestInterstitial()
	{
		#if UNITY_ANDROID
		string adUnitId = ANDROID_ADMOB_INTERSTIATIAL_ID;
		#elif UNITY_IPHONE
		string adUnitId = IPHONE_ADMOB_INTERSTIATIAL_ID;
		#else
		string adUnitId = IPHONE_ADMOB_INTERSTIATIAL_ID;
		#endif

		// Create an interstitial.
		interstitial = new InterstitialAd (adUnitId);

		// Register for ad events.
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load an interstitial ad.
		interstitial.LoadAd (createAdRequest ());
	}

	// Returns an ad request with custom ad targeting.
	private AdRequest createAdRequest() {		
		AdRequest.Builder adBuilder = new AdRequest.Builder();
		adBuilder.AddTestDevice("SIMULATOR").AddTestDevice("0123456789ABCDEF0123456789ABCDEF").AddKeyword("game").TagForChildDirectedTreatment(false).AddExtra("excl_cat", "planes,sports").AddExtra("color_bg", "9B30FF");
		
		return adBuilder.Build();
	}
	
	public void showTopBannerAd()
	{
		if (bannerViewTop == null) {
			RequestTopBanner ();
			return;
		}
		bannerViewTop.Show ();
	}
	public void hideTopBannerAd()
	{
		if(bannerViewTop != null)		
			bannerViewTop.Hide ();
	}
	
	public void showBottomBannerAd()
	{
		if (bannerViewBottom == null) {
			RequestBottomBanner ();
			return;
		}
		bannerViewBottom.Show ();
	}
	public void hideBottomBannerAd()
	{
		if(bannerViewBottom != null)		
			bannerViewBottom.Hide ();
	}

	public bool ShowInterstitial()
	{
		if (this.interstitial == null) {
			RequestInterstitial ();
			return false;
		}

		if (this.interstitial.IsLoaded ()) {
			this.interstitial.Show ();
			return true;
		} else {			
			Logger.Log ("Interstitial is not ready yet.");
			return false;
		}
	}

	public bool isInterstialAdReady()
	{
		return IsInterstisialsAdReady;
	}

	#region Banner callback handlers

	public void HandleAdLoaded(object sender, EventArgs args) {
		Logger.Log("HandleAdLoaded event received.");
		if(bannerViewBottom != null && sender == bannerViewBottom)
			showBottomBannerAd ();
	}
	
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Logger.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
	}
	
	public void HandleAdOpened(object sender, EventArgs args) {
		Logger.Log("HandleAdOpened event received");
	}
	
	void HandleAdClosing(object sender, EventArgs args) {
		Logger.Log("HandleAdClosing event received");
	}
	
	public void HandleAdClosed(object sender, EventArgs args) {
		Logger.Log("HandleAdClosed event received");
	}
	
	public void HandleAdLeftApplication(object sender, EventArgs args) {
		Logger.Log("HandleAdLeftApplication event received");
	}

	#endregion

	#region Interstitial callback handlers

	public void HandleInterstitialLoaded(object sender, EventArgs args) {
		Logger.Log("HandleInterstitialLoaded event received.");
		IsInterstisialsAdReady = true;
	}
	
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Logger.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}
	
	public void HandleInterstitialOpened(object sender, EventArgs args) {
		Logger.Log("HandleInterstitialOpened event received");
	}
	
	void HandleInterstitialClosing(object sender, EventArgs args) {
		Logger.Log("HandleInterstitialClosing event received");
	}
	
	public void HandleInterstitialClosed(object sender, EventArgs args) {
		Logger.Log("HandleInterstitialClosed event received");
		if (interstitial != null) {
			IsInterstisialsAdReady = false;
			interstitial.Destroy ();
			interstitial = null;
		}
	}
	
	public void HandleInterstitialLeftApplication(object sender, EventArgs args) {
		Logger.Log("HandleInterstitialLeftApplication event received");
	}
	
	#endregion
}
