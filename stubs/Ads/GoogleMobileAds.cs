// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api). No ad network can be reached here:
// unless AdStandIn.Fill is set, a banner fails to load and an interstitial never loads.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Bottom }

	public sealed class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public sealed class AdRequest
	{
		public sealed class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public sealed class BannerView
	{
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd(AdRequest request)
		{
			if (AdStandIn.Fill) AdLoaded?.Invoke(this, EventArgs.Empty);
			else AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
		}

		public void Show() { }
		public void Hide() { }
	}

	public sealed class InterstitialAd
	{
		bool loaded;
		public event EventHandler<EventArgs> AdClosed;

		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) => loaded = AdStandIn.Fill;
		public bool IsLoaded() => loaded;

		/// <summary>The ad is closed at once.</summary>
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			AdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy() => loaded = false;
	}
}
