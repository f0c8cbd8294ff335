/*
 * Decides when, and which, ad is shown in the free mobile build. Start measures the screen, starts
 * a timed polling loop that sets the display rates, initialises Chartboost and AdMob, and caches
 * the more-apps page. Callers use InitAD to preload the current full-screen ad and ShowAD to
 * display it, both gated by canShowAD. ShowADByTime shows the interstitial when it is ready and
 * otherwise falls back to a banner, then advances curADType along adSequence. Banners are tracked
 * in showedADBanners and hasDisplayedADBanner, and Update hides them after TIME_FOR_AD_BANNER
 * seconds. KMADListener changes curADType and the cache flags from plugin callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.syderex.BraveJump
{

	public enum KMADType
	{
		Chartboost, AdMobFullScreen, AdMobBanner
	}

	public enum KMADBannerType
	{
		AdMobBanner,
	}
	
	
	public class KMADManager : MonoBehaviour
	{
		private static KMADManager instance;

		public static KMADManager Instance {
			get {
				if (instance == null)
					instance = (KMADManager)FindObjectOfType (typeof(KMADManager));
				if (!instance)
					Debug.LogError ("KMADManager could not find himself!");
				return instance;
			}
		}

		/// <summary>
		/// Static, so every instance shares it; ChangeNextADType increments before reading, so with
		/// three entries the index runs 1, 2, 0, 1, and so on.
		/// </summary>
		public static KMADType[] adSequence = { KMADType.AdMobFullScreen, KMADType.AdMobFullScreen, KMADType.AdMobFullScreen};
		public static KMADBannerType[] bannerSequence = {KMADBannerType.AdMobBanner, KMADBannerType.AdMobBanner , KMADBannerType.AdMobBanner};
		
		public int adFullScreenRate = 100;
		/// <summary>
		/// Percentage checked by canShowByRate before a banner is created: 50 passes for rolls 0 to
		/// 49. GetRemoteAdRate sets it to 100 on each poll, after which every roll passes.
		/// </summary>
		public int adBannerRate = 50;
		protected float requestRate = 5f;
		/// <summary>
		/// Polls left before polling stops. Starting from 10, the calls at 0 to 45 seconds count
		/// down to 0, and the call at 50 seconds cancels the repeat, giving 11 calls in all.
		/// </summary>
		protected int requestCount = 10;
		
		public KMADType curADType = KMADType.AdMobFullScreen;
		public KMADBannerType curADBannerType;
		public int curADIndex = 0;
		public int curADBannerIndex = 0;

		public bool isCurADLoaded = false;
		
		public bool hasDisplayedADBanner = false;
		public float adBannerTimeCount = 0;
		public float TIME_FOR_AD_BANNER = 25f;

		/// <summary>
		/// Filled only while hasDisplayedADBanner is false and emptied by HideAllADBanners, so it
		/// holds at most one entry between hides.
		/// </summary>
		public List<KMADBannerType> showedADBanners = new List<KMADBannerType>();
		
		public bool hasCachedMoreApps = false;
		public bool hasCachedVideos = false;
		
		public string[] iAD_LANGUAGES =  { "English", "French", "German", "Italian", "Spanish", "Japanese" };
		
		/// <summary>
		/// Evaluated once in Start, as the engine refuses Screen in a field initializer. A width or
		/// height of 1024 pixels or more counts as a pad.
		/// </summary>
		public bool isPad;
		
		/// <summary>
		/// Becomes true once GetRemoteAdRate has used up requestCount and cancelled itself.
		/// </summary>
		protected bool isGetParam = false;

		public void Start ()
		{
			isPad = Screen.width >= 1024 || Screen.height >= 1024;
			
			// Paid builds return here, so no polling, plugin setup or more-apps caching happens.
			if (!KMGlobalVar.isFreeVersion) return;
			
			Debug.Log("============================== KMAdManger Awake =============================");
			
			// A zero delay runs the first poll immediately and then one every requestRate seconds;
			// the method is found by its name string, so renaming GetRemoteAdRate silently stops
			// the polling.
			InvokeRepeating("GetRemoteAdRate", 0, requestRate);
			
			if (KMGlobalVar.isMobile)
			{
				Prime31.Chartboost.init(KMGlobalVar.CHARTBOOST_APP_ID_Android, KMGlobalVar.CHARTBOOST_APP_SIGN_Android,
							KMGlobalVar.CHARTBOOST_APP_ID, KMGlobalVar.CHARTBOOST_APP_SIGN, true);
				Debug.Log("============================== Init Chartboost and AdMob =============================");
				Prime31.AdMob.setTestDevices( new string[] { KMGlobalVar.ADMOB_TEST_DEVICE_ID } );
	
				// The location "None" must match the one ShowMoreApps checks and shows.
				Prime31.Chartboost.cacheMoreApps( "None" );
			}
		}
		
		// ----------------------- Functions for new AD sequence -----------------//
		
		private void GetRemoteAdRate()
		{
			if(requestCount <= 0)
			{
				isGetParam = true;
				CancelInvoke("GetRemoteAdRate");
			}
			else
			{
				requestCount -= 1;
			}
			
			// Both rates are written on every call, including the final one that cancels the
			// repeat.
			adFullScreenRate = 100;
			adBannerRate = 100;
		}

		/// <summary>
		/// PlayerPrefs keeps the flag across sessions; canShowAD and ShowADBanner_Bak read it, but
		/// a banner already on screen is not hidden here.
		/// </summary>
		public void RemoveAD()
		{
			PlayerPrefs.SetInt("isRemoveAd", 1);
		}
		
		public void InitAD()
		{
			if (!this.canShowAD()) return;
			
			switch (curADType)
			{
			case KMADType.Chartboost:
				// The "default" location must match the one ShowADByTime checks with
				// hasCachedInterstitial and passes to showInterstitial.
				Prime31.Chartboost.cacheInterstitial("default");
				
				Debug.Log("------------------- ChartBoostBinding.init and cache");
				break;
			case KMADType.AdMobFullScreen:
				Prime31.AdMob.requestInterstital(KMGlobalVar.ADMOB_FULLSCREEN_ID_Android, KMGlobalVar.ADMOB_FULLSCREEN_ID);

				Debug.Log("------------------- AdMob Interstitial. Init and cache");
				break;
			case KMADType.AdMobBanner:
				Debug.Log("------------------- AdMob Banner. Do nothing to ready.");
				break;
			}
		}

		public void SwitchToBanner()
		{
			curADType = KMADType.AdMobBanner;
		}
		
		/// <summary>
		/// With adSequence of length 3 and curADIndex 2, the index becomes 3, wraps to 0, and
		/// adSequence[0] becomes the current type.
		/// </summary>
		public void ChangeNextADType()
		{
			curADIndex++;
			
			if (curADIndex >= adSequence.Length)
			{
				curADIndex = 0;
			}
			
			curADType = adSequence[curADIndex];
		}
		
		public void ChangeNextBannerType()
		{
			curADBannerIndex++;
			
			if (curADBannerIndex >= bannerSequence.Length)
			{
				curADBannerIndex = 0;
			}
			
			curADBannerType = bannerSequence[curADBannerIndex];
		}
		
		public void ShowAD()
		{
			if (!this.canShowAD()) return;
			
			if (curADType == KMADType.AdMobBanner)
			{
				StartCoroutine(ShowADByTime(0f));
			}
			else
			{
				StartCoroutine(ShowADByTime(0f));
			}
		}

		/// <summary>
		/// curADType is read after the wait, so a type change made by KMADListener during the wait
		/// decides what is shown.
		/// </summary>
		public IEnumerator ShowADByTime(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
			
			Debug.Log("--------- Showing AD: " + curADType.ToString());
			
			switch (curADType)
			{
			case KMADType.Chartboost:
				if (Prime31.Chartboost.hasCachedInterstitial("default"))
				{
					Debug.Log("------ ChartBoostBinding.showInterstitial");
					
					// Destroys any banner and clears hasDisplayedADBanner before the interstitial
					// opens, so a later fallback can create a new banner.
					this.HideAllADBanners();
					Prime31.Chartboost.showInterstitial("default");
				}
				else
				{
					Debug.Log ("xxxxxx ChartBoostBinding. Not HasPreloadedInterstitial");
					ShowADBanner_Bak();
				}
				break;
			case KMADType.AdMobFullScreen:
				if(Prime31.AdMob.isInterstitalReady())
				{
					HideAllADBanners();
					
					Prime31.AdMob.displayInterstital();
					
					Debug.Log("------ Admob.showInterstitialAd");
				}
				else
				{
					ShowADBanner_Bak();
					
					Debug.Log("xxxxx Fail to Load Admob.showInterstitialAd");
				}
				break;
			case KMADType.AdMobBanner:
				curADBannerType = KMADBannerType.AdMobBanner;
				ShowADBanner_Bak();
				
				Debug.Log("Show AD Banner directly.");
				break;
			}
			
			// The type advances whether an interstitial ran, a banner was created, or the rate
			// check blocked the banner.
			ChangeNextADType();
		}
		
		private void ShowADBanner()
		{
		}
		
		/// <summary>
		/// Creates at most one banner at a time. It returns early on a failed rate roll, a paid
		/// build, the removal flag, or a banner already on screen; after creating one it records it
		/// and advances the banner type.
		/// </summary>
		private void ShowADBanner_Bak()
		{
			if (!this.canShowByRate(adBannerRate) || !KMGlobalVar.isFreeVersion)
				return;
			
			if (PlayerPrefs.GetInt("isRemoveAd") == 1) return;

			if (hasDisplayedADBanner) return;
				
			switch (curADBannerType)
			{
			case KMADBannerType.AdMobBanner:
				Prime31.AdMob.createBanner(KMGlobalVar.ADMOB_BANNER_ID, KMGlobalVar.ADMOB_BANNER_ID_Android, 
					Prime31.AdMobBanner.SmartBanner, Prime31.AdMobLocation.BottomCenter);
				Debug.Log("------ Admob.CreateSmartbanner");
				break;
			}
			
			showedADBanners.Add(curADBannerType);
			// Setting this flag starts the countdown in Update.
			hasDisplayedADBanner = true;
			
			ChangeNextBannerType();
		}
		
		public void TestShowAD()
		{
			ShowAD();
			InitAD();
		}

		public void HideAllADBanners()
		{
			Debug.Log("------------------ Hide all banners");
			
			// Each recorded banner is destroyed before the list is cleared, so the next
			// ShowADBanner_Bak can create a new one.
			foreach (KMADBannerType bannerType in showedADBanners)
			{
				HideADBanner(bannerType);
			}
			
			showedADBanners.Clear();
			
			hasDisplayedADBanner = false;
		}
		
		public void HideADBanner(KMADBannerType bannerType)
		{
			switch (bannerType)
			{
			case KMADBannerType.AdMobBanner:
				Prime31.AdMob.destroyBanner();
				Debug.Log("------Hide Admob.Hide Banner");
				break;
			}
		}

		public void Update()
		{
			if (hasDisplayedADBanner)
			{
				adBannerTimeCount += Time.deltaTime;
				
				// With TIME_FOR_AD_BANNER at 25, a banner created at 10 seconds of game time is
				// destroyed on the first frame at or after 35 seconds.
				if (adBannerTimeCount >= TIME_FOR_AD_BANNER)
				{
					HideAllADBanners();
					
					adBannerTimeCount = 0;
					
					hasDisplayedADBanner = false;
				}
			}
		}
		
		private bool canShowByRate(int adRate)
		{
			// Random.Range with integers excludes the upper bound, so rolls are 0 to 99: a rate of
			// 100 always passes and 0 never does.
			return (Random.Range(0, 100) < adRate);
		}
		
		public void ShowMoreApps()
		{
			if (Prime31.Chartboost.hasCachedMoreApps( "None" ) )
			{
				Prime31.Chartboost.showMoreApps( "None" );
			}
			else
			{
				// Without a cached more-apps page, the player is sent to an external URL instead.
				Application.OpenURL(KMGlobalVar.more108kmGamesUrl);
			}
		}
		
		public void ShowReviewPage()
		{
			Application.OpenURL(KMGlobalVar.reviewPageUrl);
		}
		
		/// <summary>
		/// All three checks must pass: the current level is at least showAdFromLevel, the build is
		/// both free and mobile, and the removal flag, which reads 0 when unset, is not 1.
		/// </summary>
		private bool canShowAD()
		{
			bool bShow = true;
			
			if (GlobalManager.curLevelNum < KMGlobalVar.showAdFromLevel)
			{
				bShow = false;
			}
			
			if(!KMGlobalVar.isFreeVersion || !KMGlobalVar.isMobile) 
			{
				bShow = false;
			}

			if (PlayerPrefs.GetInt("isRemoveAd", 0) == 1) 
			{
				bShow = false;
			}
			return bShow;
		}
	}
}
