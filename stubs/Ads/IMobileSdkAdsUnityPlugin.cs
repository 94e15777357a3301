// Stand-in for the i-mobile plug-in. No ad network can be reached here: show sends
// imobileSdkAdsSpotDidFail ("spotId,reason") to the observer object unless AdStandIn.Fill is set.
using UnityEngine;

public static class IMobileSdkAdsUnityPlugin
{
	public enum AdType { Banner320_50 }
	public enum AdAlignPosition { Center }
	public enum AdValignPosition { Bottom }

	static string observer;
	static int lastId;

	public static void addObserver(string gameObjectName) => observer = gameObjectName;
	public static void registerInline(string publisherId, string mediaId, string spotId) { }
	public static void start(string spotId) { }

	public static int show(string spotId, AdType adType, AdAlignPosition align, AdValignPosition valign, bool sizeAdjust)
	{
		GameObject target = GameObject.Find(observer);
		if (target != null)
		{
			if (AdStandIn.Fill) target.SendMessage("imobileSdkAdsSpotDidReady", spotId);
			else target.SendMessage("imobileSdkAdsSpotDidFail", spotId + ",NETWORK_NOT_READY");
		}
		return ++lastId;
	}

	public static void setVisibility(int adViewId, bool visible) { }
}
