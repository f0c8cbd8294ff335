// Stand-in for the Unity engine, the host, which can't be had here: only the members the scripts call, and
// the engine's own part that runs them (GameObject.AddComponent and GameObject.PlayFrame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();

		public static Object FindObjectOfType(Type type)
		{
			return live.Find(type.IsInstanceOfType);
		}

		// The scripts write if (!instance): true when it is there.
		public static implicit operator bool(Object o)
		{
			return o is not null;
		}
	}

	public class MonoBehaviour : Object
	{
		bool isEnabled = true;
		internal bool started;
		readonly List<(IEnumerator body, float at)> coroutines = new List<(IEnumerator, float)>();
		readonly List<(string method, float at, float rate)> invokes = new List<(string, float, float)>();

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled) return;
				isEnabled = value;
				Call(value ? "OnEnable" : "OnDisable");
			}
		}

		// Like the engine, finds the method by name, public or private.
		internal void Call(string method)
		{
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}

		// Runs the body at once up to its first yield.
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		public void InvokeRepeating(string method, float time, float repeatRate)
		{
			invokes.Add((method, Time.time + time, repeatRate));
		}

		public void CancelInvoke(string method)
		{
			invokes.RemoveAll(i => i.method == method);
		}

		// A wait is over only once time has passed it, so a wait of 0 resumes on a later frame.
		internal void RunDue()
		{
			foreach (var c in coroutines.ToArray())
				if (c.at < Time.time && coroutines.Remove(c))
					StartCoroutine(c.body);
			foreach (var i in invokes.ToArray())
				if (i.at <= Time.time && invokes.Remove(i))
				{
					invokes.Add((i.method, i.at + i.rate, i.rate));
					Call(i.method);
				}
		}
	}

	public class GameObject
	{
		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component;
			Screen.constructing = true;
			try { component = new T(); } finally { Screen.constructing = false; }
			Object.live.Add(component);
			component.Call("Awake");
			component.Call("OnEnable");
			return component;
		}

		// Plays one frame: Start once before the first Update, Update, then due coroutines and invokes.
		public static void PlayFrame(float deltaTime)
		{
			Time.time += Time.deltaTime = deltaTime;
			MonoBehaviour[] behaviours = Object.live.ToArray();
			foreach (MonoBehaviour b in behaviours.Where(b => b.enabled && !b.started))
			{
				b.started = true;
				b.Call("Start");
			}
			foreach (MonoBehaviour b in behaviours.Where(b => b.enabled))
				b.Call("Update");
			foreach (MonoBehaviour b in behaviours)
				b.RunDue();
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		internal static float time;
	}

	// A fixed phone screen. Like the engine, it refuses to be read while a MonoBehaviour is constructed.
	public static class Screen
	{
		internal static bool constructing;

		public static int width { get { return Size(960); } }
		public static int height { get { return Size(640); } }

		static int Size(int pixels)
		{
			if (constructing)
				throw new InvalidOperationException("Screen can't be read in a MonoBehaviour constructor or field initializer: read it in Awake or Start");
			return pixels;
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public static class Application
	{
		// There is no browser: prints the address it opens.
		public static void OpenURL(string url)
		{
			Console.WriteLine("Application.OpenURL: " + url);
		}
	}

	// Kept in the plain file PlayerPrefs.txt in the working folder, a "key=value" line each, so that a
	// value lasts from one launch to the next.
	public static class PlayerPrefs
	{
		public const string path = "PlayerPrefs.txt";

		static Dictionary<string, string> Load()
		{
			return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Load().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> prefs = Load();
			prefs[key] = value.ToString();
			File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}
}
