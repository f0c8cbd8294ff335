/*
 * Routes callbacks from the Prime31 Chartboost and AdMob plugins into log lines and into state on
 * KMADManager. Handlers are attached in OnEnable and detached in OnDisable with the same method
 * groups, so disabling and re-enabling the component does not stack duplicate subscriptions. A
 * failed Chartboost interstitial cache or a failed AdMob interstitial request switches the
 * manager's current ad type to banner. More-apps and rewarded-video events set cache flags on the
 * manager. The remaining events are only logged.
 */
using UnityEngine;

namespace com.syderex.BraveJump
{
	public class KMADListener : MonoBehaviour
	{
		/// <summary>
		/// Cached result of the scene search in Instance; static, so it is shared by every caller.
		/// </summary>
		private static KMADListener instance;
		
		public static KMADListener Instance {
			get
			{
				// Unity's overloaded equality treats a destroyed component as null, so a destroyed
				// listener triggers a fresh scene search instead of being returned.
				if (instance == null)
					instance = (KMADListener)FindObjectOfType(typeof(KMADListener));
				// When no KMADListener exists in the scene, an error is logged and null is
				// returned, so callers must expect null.
				if (!instance)
					Debug.LogError("KMADListener could not find himself!");
				
				return instance;
			}
		}
		
		private void Awake ()
		{
		}

		void OnEnable ()
		{
			// Listen to all impression-related events
	            Prime31.Chartboost.didCacheInterstitialEvent += didCacheInterstitialEvent;
	            Prime31.Chartboost.didFailToCacheInterstitialEvent += didFailToCacheInterstitialEvent;
	            Prime31.Chartboost.didFinishInterstitialEvent += didFinishInterstitialEvent;
	            Prime31.Chartboost.didCacheMoreAppsEvent += didCacheMoreAppsEvent;
	            Prime31.Chartboost.didFailToCacheMoreAppsEvent += didFailToCacheMoreAppsEvent;
	            Prime31.Chartboost.didFinishMoreAppsEvent += didFinishMoreAppsEvent;
				Prime31.Chartboost.didCacheRewardedVideoEvent += didCacheRewardedVideoEvent;
				Prime31.Chartboost.didFailToLoadRewardedVideoEvent += didFailToLoadRewardedVideoEvent;
	            Prime31.Chartboost.didFinishRewardedVideoEvent += didFinishRewardedVideoEvent;
				Prime31.Chartboost.didCompleteRewardedVideoEvent += didCompleteRewardedVideoEvent;
			
            	// Listen to all impression-related events
	            Prime31.AdMob.receivedAdEvent += receivedAdEvent;
	            Prime31.AdMob.failedToReceiveAdEvent += failedToReceiveAdEvent;
	            Prime31.AdMob.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
	            Prime31.AdMob.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
		}
		
		/// <summary>
		/// Each removal must mirror a subscription in OnEnable; a handler added there but not
		/// removed here would keep firing on a disabled or destroyed object.
		/// </summary>
		void OnDisable()
		{
			// Remove all event handlers
            Prime31.Chartboost.didCacheInterstitialEvent -= didCacheInterstitialEvent;
            Prime31.Chartboost.didFailToCacheInterstitialEvent -= didFailToCacheInterstitialEvent;
            Prime31.Chartboost.didFinishInterstitialEvent -= didFinishInterstitialEvent;
            Prime31.Chartboost.didCacheMoreAppsEvent -= didCacheMoreAppsEvent;
            Prime31.Chartboost.didFailToCacheMoreAppsEvent -= didFailToCacheMoreAppsEvent;
            Prime31.Chartboost.didFinishMoreAppsEvent -= didFinishMoreAppsEvent;
			Prime31.Chartboost.didCacheRewardedVideoEvent -= didCacheRewardedVideoEvent;
			Prime31.Chartboost.didFailToLoadRewardedVideoEvent -= didFailToLoadRewardedVideoEvent;
            Prime31.Chartboost.didFinishRewardedVideoEvent -= didFinishRewardedVideoEvent;
			Prime31.Chartboost.didCompleteRewardedVideoEvent -= didCompleteRewardedVideoEvent;
			
            Prime31.AdMob.receivedAdEvent -= receivedAdEvent;
            Prime31.AdMob.failedToReceiveAdEvent -= failedToReceiveAdEvent;
            Prime31.AdMob.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
            Prime31.AdMob.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
		}

		private void didCacheInterstitialEvent( string location )
		{
			Debug.Log( "didCacheInterstitialEvent: " + location );
		}
		
		private void didFailToCacheInterstitialEvent( string location, string error )
		{
			Debug.Log( "didFailToCacheInterstitialEvent: " + location + " error: " + error );
			
			// The banner type set here stays in effect until the next ShowADByTime finishes,
			// because that coroutine ends by calling ChangeNextADType, which restores a type from
			// adSequence.
			KMADManager.Instance.SwitchToBanner();
		}
		
		private void didFinishInterstitialEvent( string location, string reason )
		{
			Debug.Log( "didFinishInterstitialEvent: " + location + " reson: " + reason );
		}

		private void didCacheMoreAppsEvent( string location )
		{
			Debug.Log( "didCacheMoreAppsEvent" + location );
		}

		private void didFailToCacheMoreAppsEvent( string location, string error )
		{
			Debug.Log( "didFailToCacheMoreAppsEvent: " + location + "Error: " + error );
			
			// Pairs with didFinishMoreAppsEvent: a failed cache clears the flag, and closing the
			// more-apps screen sets it back to true.
			KMADManager.Instance.hasCachedMoreApps = false;
		}
		
		private void didFinishMoreAppsEvent( string location, string reason )
		{
			Debug.Log( "didFinishMoreAppsEvent: " + location + " reson: " + reason );
			
			KMADManager.Instance.hasCachedMoreApps = true;
		}
		
		private void didCacheRewardedVideoEvent( string location )
		{
			Debug.Log( "didCacheRewardedVideoEvent: " + location );
			
			// Nothing in this listener resets the flag to false, not even the load-failure or
			// finish events below.
			KMADManager.Instance.hasCachedVideos = true;
		}
		
		private void didFailToLoadRewardedVideoEvent( string location, string error )
		{
			Debug.Log( "didFailToLoadRewardedVideoEvent: " + location + ", error: " + error );
		}
		
		private void didFinishRewardedVideoEvent( string location, string reason )
		{
			Debug.Log( "didFinishRewardedVideoEvent. Location: " + location + ", reason: " + reason );
		}
		
		/// <summary>
		/// The reward amount is only logged; no game state is updated here.
		/// </summary>
		private void didCompleteRewardedVideoEvent( int reward )
		{
			Debug.Log( "didCompleteRewardedVideoEvent. Reward: " + reward );
		}		
		
		private void receivedAdEvent()
		{
			Debug.Log( "receivedAdEvent" );
		}

		private void failedToReceiveAdEvent( string error )
		{
			Debug.Log( "failedToReceiveAdEvent: " + error );
		}
		
		private void interstitialReceivedAdEvent()
		{
			Debug.Log( "interstitialReceivedAdEvent" );
		}
		
		private void interstitialFailedToReceiveAdEvent( string error )
		{
			Debug.Log( "interstitialFailedToReceiveAdEvent: " + error );
			// Same fallback as a failed Chartboost cache: the next show uses a banner, and the
			// following one returns to the adSequence order.
			KMADManager.Instance.SwitchToBanner();
		}
		
	}
}
