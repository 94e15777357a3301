// Stand-in for Unity's Time, Input, Screen, Application, PlayerPrefs, Debug, the enums they take and
// the Android bridge (only the display-metrics calls). Values come from the host. Not the engine.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode { Escape, Home }

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public enum RuntimePlatform { Android }
	public enum SystemLanguage { English, Japanese }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>
		/// Always Android in this stub, whereas Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; internal set; }
		public static NetworkReachability internetReachability { get; internal set; }
		public static void LoadLevel(string name) => StandInEngine.pendingScene = name;
		public static void Quit() => StandInEngine.QuitRequested = true;
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only, and Save does nothing, unlike Unity, which writes prefs to disk.
		/// </summary>
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value;
		public static void Save() { }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message)
		{
			StandInEngine.Errors++;
			Console.WriteLine("ERROR " + message);
		}
		public static void Break() { }
	}

	/// <summary>Android bridge: answers only the display-metrics calls (density is a host setting).</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className) { }
		public T Call<T>(string methodName) => (T)(object)new AndroidJavaObject(methodName);
		public void Call(string methodName, params object[] args) { }
		public T Get<T>(string fieldName) => (T)(object)StandInEngine.Density;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(fieldName);
	}
}
