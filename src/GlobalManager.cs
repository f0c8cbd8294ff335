namespace com.syderex.BraveJump
{
	public class GlobalManager
	{
		// The level being played; the game starts at the first level.
		public static int curLevelNum = 1;
	}
}
