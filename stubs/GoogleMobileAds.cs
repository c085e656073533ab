// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api), which can't be had here:
// banners and interstitials that load, show, hide and close, and print what a player would see.
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder AddKeyword(string keyword) { return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { return this; }
			public Builder AddExtra(string key, string value) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	// What banners and interstitials share: the load and its events.
	public class Ad
	{
		protected readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		protected Ad(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			if (string.IsNullOrEmpty(adUnitId)) {
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
				return;
			}
			loaded = true;
			Console.WriteLine("Ad loaded: " + adUnitId);
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		// The player sees the ad, then closes it.
		protected void OpenAndClose()
		{
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			loaded = false;
			Console.WriteLine("Ad destroyed: " + adUnitId);
		}
	}

	public class BannerView : Ad
	{
		readonly AdPosition position;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId) { this.position = position; }

		public void Show() { Console.WriteLine("Banner shown at the " + position + ": " + adUnitId); }

		public void Hide() { Console.WriteLine("Banner hidden at the " + position + ": " + adUnitId); }
	}

	public class InterstitialAd : Ad
	{
		public InterstitialAd(string adUnitId) : base(adUnitId) { }

		public void Show()
		{
			Console.WriteLine("Interstitial shown full screen: " + adUnitId);
			OpenAndClose();
		}
	}
}
