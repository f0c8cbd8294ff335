/*
 * Runs xUnit tests against one shared scene object holding a KMADListener and a KMADManager. That
 * object is built and played for one frame in the static constructor, so Start has run before any
 * test. The scene object, the Prime31 stub state and PlayerPrefs.txt are all static and shared, so
 * parallel runs are turned off. Each test's constructor calls Reset to put the level, build flags,
 * removal flag, banners, rates, rotation and any ready AdMob interstitial back to a known start.
 * Run captures what an action prints so tests can assert on the stubs' output, and Play advances
 * frames of 1/60 s.
 */
using System;
using System.IO;
using Prime31;
using UnityEngine;
using com.syderex.BraveJump;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KMADTests
{
	const float frame = 1f / 60;
	static readonly KMADManager m;
	/// <summary>
	/// Output of the first frame, kept because PlayFrame calls Start only once per behaviour, so
	/// later tests can't see it again.
	/// </summary>
	static readonly string startLog;
	/// <summary>
	/// Read right after Start, before Reset overwrites adBannerRate with 100 for every test.
	/// </summary>
	static readonly int firstBannerRate;

	// One scene object for all tests, started by its first frame.
	static KMADTests()
	{
		GameObject scene = new GameObject();
		scene.AddComponent<KMADListener>();
		m = scene.AddComponent<KMADManager>();
		startLog = Run(() => GameObject.PlayFrame(frame));
		firstBannerRate = m.adBannerRate;
	}

	public KMADTests()
	{
		Reset();
	}

	static void Reset()
	{
		GlobalManager.curLevelNum = KMGlobalVar.showAdFromLevel;
		KMGlobalVar.isFreeVersion = KMGlobalVar.isMobile = true;
		// This writes PlayerPrefs.txt, which outlasts the run, so a flag of 1 left by RemoveAD or
		// an earlier launch would otherwise block every ad.
		PlayerPrefs.SetInt("isRemoveAd", 0);
		m.HideAllADBanners();
		m.adBannerTimeCount = 0;
		m.adBannerRate = 100;
		m.curADIndex = 0;
		m.curADType = KMADType.AdMobFullScreen;
		// The stub keeps interstitialReady in a static field, so a ready interstitial left by an
		// earlier test would spoil later isInterstitalReady assertions.
		if (AdMob.isInterstitalReady())
			AdMob.displayInterstital();
	}

	static string Run(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// The real console is restored in finally, so a throwing action doesn't leave later output
		// captured.
		try { action(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	static void Play(float seconds)
	{
		// Play(frame) plays exactly one frame: t goes from 0 to frame, and frame is not less than
		// frame.
		for (float t = 0; t < seconds; t += frame)
			GameObject.PlayFrame(frame);
	}

	[Fact]
	public void StartInitialisesChartboostCachesMoreAppsAndPollsTheRates()
	{
		Assert.Contains("Chartboost.init: " + KMGlobalVar.CHARTBOOST_APP_ID_Android, startLog);
		Assert.Contains("didCacheMoreAppsEventNone", startLog);
		Assert.Equal(100, firstBannerRate);
	}

	[Fact]
	public void ShowADDisplaysThePreloadedInterstitialAndStepsTheRotation()
	{
		// Starting at index 1, one ShowAD is expected to step it to 2 and one ChangeNextADType to
		// wrap it to 0.
		m.curADIndex = 1;
		m.InitAD();
		m.ShowAD();
		// Still ready right after ShowAD: the display happens only once a frame has played.
		Assert.True(AdMob.isInterstitalReady());
		Play(frame);
		Assert.False(AdMob.isInterstitalReady());
		Assert.Empty(m.showedADBanners);
		Assert.Equal(2, m.curADIndex);
		m.ChangeNextADType();
		Assert.Equal(0, m.curADIndex);
	}

	[Fact]
	public void TestShowADPreloadsBeforeTheCoroutineResumes()
	{
		// No InitAD is called here, so these assertions rely on TestShowAD alone.
		m.TestShowAD();
		Play(frame);
		Assert.False(AdMob.isInterstitalReady());
		Assert.Empty(m.showedADBanners);
	}

	[Fact]
	public void ChartboostTypeCachesAndShowsDefault()
	{
		m.curADType = KMADType.Chartboost;
		m.InitAD();
		Assert.True(Chartboost.hasCachedInterstitial("default"));
		m.ShowAD();
		Assert.Contains("Chartboost.showInterstitial: default", Run(() => Play(frame)));
		Assert.False(Chartboost.hasCachedInterstitial("default"));
	}

	[Fact]
	public void BannerFallbackShowsOneBannerUntilItsTimeIsUp()
	{
		// No InitAD since Reset, so nothing is cached or ready, and the assertions expect a banner
		// instead.
		m.ShowAD();
		Assert.Contains("AdMob.createBanner", Run(() => Play(frame)));
		Assert.Single(m.showedADBanners);
		Assert.True(m.hasDisplayedADBanner);
		m.ShowAD();
		Assert.DoesNotContain("AdMob.createBanner", Run(() => Play(frame)));
		Assert.Single(m.showedADBanners);
		// Plays TIME_FOR_AD_BANNER seconds, after which the banner is expected to be taken down.
		Assert.Contains("AdMob.destroyBanner", Run(() => Play(m.TIME_FOR_AD_BANNER)));
		Assert.Empty(m.showedADBanners);
		Assert.False(m.hasDisplayedADBanner);

		m.adBannerRate = 0;
		m.ShowAD();
		Play(frame);
		Assert.Empty(m.showedADBanners);
	}

	[Fact]
	public void LevelBuildAndRemovalFlagEachBlockEveryAd()
	{
		// Each blocker runs after its own Reset, so only one condition fails at a time. RemoveAD
		// comes last because it writes isRemoveAd=1, which is checked in the file after the loop.
		foreach (Action block in new Action[] {
			() => GlobalManager.curLevelNum = KMGlobalVar.showAdFromLevel - 1,
			() => KMGlobalVar.isFreeVersion = false,
			() => KMGlobalVar.isMobile = false,
			m.RemoveAD })
		{
			Reset();
			block();
			// An empty log means no stub method that prints was called.
			Assert.Empty(Run(() => { m.InitAD(); m.ShowAD(); Play(frame); }));
			Assert.False(AdMob.isInterstitalReady());
		}
		Assert.Contains("isRemoveAd=1", File.ReadAllText(PlayerPrefs.path));
	}

	[Fact]
	public void ShowMoreAppsShowsTheCachedPageElseOpensTheLink()
	{
		// This relies on the stub still holding the MoreApps entry for None, cached in the first
		// frame; showing it removes that entry from the stub.
		m.hasCachedMoreApps = false;
		Assert.Contains("Chartboost.showMoreApps: None", Run(m.ShowMoreApps));
		Assert.True(m.hasCachedMoreApps);
		Assert.Contains(KMGlobalVar.more108kmGamesUrl, Run(m.ShowMoreApps));
	}

	[Fact]
	public void ShowReviewPageOpensTheReviewAddress()
	{
		Assert.Contains("Application.OpenURL: " + KMGlobalVar.reviewPageUrl, Run(m.ShowReviewPage));
	}

	[Fact]
	public void ListenerPassesFailuresAndCacheResultsOnToTheManager()
	{
		// Each failure is raised by hand after InitAD, as the network would. ShowAD is then
		// expected to fall back to a banner, with the type left at AdMobFullScreen.
		foreach (Action fail in new Action[] {
			() => Chartboost.didFailToCacheInterstitialEvent("default", "no ad"),
			() => AdMob.interstitialFailedToReceiveAdEvent("no fill") })
		{
			Reset();
			m.InitAD();
			fail();
			m.ShowAD();
			Play(frame);
			Assert.Single(m.showedADBanners);
			Assert.True(AdMob.isInterstitalReady());
			Assert.Equal(KMADType.AdMobFullScreen, m.curADType);
		}

		m.hasCachedMoreApps = true;
		Chartboost.didFailToCacheMoreAppsEvent("None", "no ad");
		Assert.False(m.hasCachedMoreApps);
		m.hasCachedVideos = false;
		Chartboost.didCacheRewardedVideoEvent("default");
		Assert.True(m.hasCachedVideos);

		// Disabling calls the listener's OnDisable through the stub's enabled setter. If the flag
		// stays true, the event no longer reaches the manager; ?. covers a handler left null.
		KMADListener.Instance.enabled = false;
		m.hasCachedMoreApps = true;
		Chartboost.didFailToCacheMoreAppsEvent?.Invoke("None", "no ad");
		KMADListener.Instance.enabled = true;
		Assert.True(m.hasCachedMoreApps);
	}
}
