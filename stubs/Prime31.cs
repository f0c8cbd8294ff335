// Stand-in for the Prime31 Chartboost and AdMob plugins, ad services that can't be had here. There is no
// network: each call prints what it does and keeps the state the scripts read back. It plays an Android
// device, so it uses the Android id of each pair. The callbacks are public fields, so that a test can raise
// one as the network would.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public enum AdMobBanner { SmartBanner }

	public enum AdMobLocation { BottomCenter }

	public static class Chartboost
	{
		public static Action<string> didCacheInterstitialEvent, didCacheMoreAppsEvent, didCacheRewardedVideoEvent;
		public static Action<string, string> didFailToCacheInterstitialEvent, didFinishInterstitialEvent, didFailToCacheMoreAppsEvent,
			didFinishMoreAppsEvent, didFailToLoadRewardedVideoEvent, didFinishRewardedVideoEvent;
		public static Action<int> didCompleteRewardedVideoEvent;

		static string appId;
		static readonly HashSet<string> cached = new HashSet<string>();

		public static void init(string androidAppId, string androidAppSignature, string iosAppId, string iosAppSignature, bool flag)
		{
			appId = androidAppId;
			Console.WriteLine("Chartboost.init: " + appId);
		}

		/// <summary>
		/// Raises the cached or failed event at once, inside the call, whereas the plugin raises it
		/// later, after its network request. So a script here sees the result before the cache call
		/// returns.
		/// </summary>
		static void Cache(string kind, string location, Action<string> cachedEvent, Action<string, string> failedEvent)
		{
			Console.WriteLine("Chartboost.cache" + kind + ": " + location);
			if (string.IsNullOrEmpty(appId))
			{
				failedEvent?.Invoke(location, "no app id");
				return;
			}
			cached.Add(kind + location);
			cachedEvent?.Invoke(location);
		}

		static void Show(string kind, string location, Action<string, string> finishedEvent)
		{
			if (!cached.Remove(kind + location))
			{
				Console.WriteLine("Chartboost: no " + kind + " cached at " + location);
				return;
			}
			Console.WriteLine("Chartboost.show" + kind + ": " + location);
			finishedEvent?.Invoke(location, "closed");
		}

		public static void cacheInterstitial(string location)
		{
			Cache("Interstitial", location, didCacheInterstitialEvent, didFailToCacheInterstitialEvent);
		}

		public static bool hasCachedInterstitial(string location)
		{
			return cached.Contains("Interstitial" + location);
		}

		public static void showInterstitial(string location)
		{
			Show("Interstitial", location, didFinishInterstitialEvent);
		}

		public static void cacheMoreApps(string location)
		{
			Cache("MoreApps", location, didCacheMoreAppsEvent, didFailToCacheMoreAppsEvent);
		}

		public static bool hasCachedMoreApps(string location)
		{
			return cached.Contains("MoreApps" + location);
		}

		public static void showMoreApps(string location)
		{
			Show("MoreApps", location, didFinishMoreAppsEvent);
		}
	}

	public static class AdMob
	{
		public static Action receivedAdEvent, interstitialReceivedAdEvent;
		public static Action<string> failedToReceiveAdEvent, interstitialFailedToReceiveAdEvent;

		static bool interstitialReady;

		public static void setTestDevices(string[] deviceIds)
		{
			Console.WriteLine("AdMob.setTestDevices: " + string.Join(", ", deviceIds));
		}

		/// <summary>
		/// As with Chartboost here, the received or failed event fires within the request, whereas
		/// the plugin reports it only after loading.
		/// </summary>
		public static void requestInterstital(string androidUnitId, string iosUnitId)
		{
			Console.WriteLine("AdMob.requestInterstital: " + androidUnitId);
			if (string.IsNullOrEmpty(androidUnitId))
			{
				interstitialFailedToReceiveAdEvent?.Invoke("no unit id");
				return;
			}
			interstitialReady = true;
			interstitialReceivedAdEvent?.Invoke();
		}

		public static bool isInterstitalReady()
		{
			return interstitialReady;
		}

		public static void displayInterstital()
		{
			Console.WriteLine(interstitialReady ? "AdMob.displayInterstital: showing the interstitial" : "AdMob.displayInterstital: none ready");
			interstitialReady = false;
		}

		public static void createBanner(string iosUnitId, string androidUnitId, AdMobBanner type, AdMobLocation location)
		{
			Console.WriteLine("AdMob.createBanner: showing a " + type + " at " + location + ", " + androidUnitId);
			if (string.IsNullOrEmpty(androidUnitId))
				failedToReceiveAdEvent?.Invoke("no unit id");
			else
				receivedAdEvent?.Invoke();
		}

		public static void destroyBanner()
		{
			Console.WriteLine("AdMob.destroyBanner: banner taken down");
		}
	}
}
