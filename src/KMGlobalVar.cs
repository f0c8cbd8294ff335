namespace com.syderex.BraveJump
{
	/// <summary>
	/// Build settings. The ids and addresses are placeholders: put the game's own accounts and pages there.
	/// </summary>
	public class KMGlobalVar
	{
		// The free mobile build, the one that shows ads.
		public static bool isFreeVersion = true;
		public static bool isMobile = true;
		public static int showAdFromLevel = 3;

		public static string CHARTBOOST_APP_ID = "YOUR_CHARTBOOST_APP_ID";
		public static string CHARTBOOST_APP_SIGN = "YOUR_CHARTBOOST_APP_SIGNATURE";
		public static string CHARTBOOST_APP_ID_Android = "YOUR_CHARTBOOST_APP_ID_ANDROID";
		public static string CHARTBOOST_APP_SIGN_Android = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";

		public static string ADMOB_TEST_DEVICE_ID = "YOUR_TEST_DEVICE_ID";
		public static string ADMOB_FULLSCREEN_ID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
		public static string ADMOB_FULLSCREEN_ID_Android = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_ANDROID";
		public static string ADMOB_BANNER_ID = "YOUR_ADMOB_BANNER_UNIT_ID";
		public static string ADMOB_BANNER_ID_Android = "YOUR_ADMOB_BANNER_UNIT_ID_ANDROID";

		public static string more108kmGamesUrl = "https://example.com/your-more-games-page";
		public static string reviewPageUrl = "https://example.com/your-store-review-page";
	}
}
