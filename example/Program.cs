// Plays the engine's part: builds one scene object holding the ad scripts, plays frames of 1/60 s and makes
// the calls that its arguments name: level=N, wait=S, or a public method of KMADManager with no parameters.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using com.syderex.BraveJump;

class Program
{
	const float frame = 1f / 60;

	static void Main(string[] args)
	{
		GameObject scene = new GameObject();
		scene.AddComponent<KMADListener>();
		scene.AddComponent<KMADManager>();
		foreach (string arg in args)
		{
			if (arg.StartsWith("level="))
				GlobalManager.curLevelNum = int.Parse(arg.Substring(6));
			else if (arg.StartsWith("wait="))
				for (int i = (int)Math.Round(float.Parse(arg.Substring(5), CultureInfo.InvariantCulture) / frame); i > 0; i--)
					GameObject.PlayFrame(frame);
			else
			{
				MethodInfo method = typeof(KMADManager).GetMethod(arg, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (method == null)
				{
					Console.WriteLine(arg + " names no public method of KMADManager without parameters");
					continue;
				}
				method.Invoke(KMADManager.Instance, null);
				GameObject.PlayFrame(frame);
			}
		}
	}
}
