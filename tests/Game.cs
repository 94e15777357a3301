using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Test helpers: a new run through the host, and the live objects of the scene.</summary>
static class Game
{
	public static void Boot(int seed = 7) => Host.Boot(seed);

	public static string Run(params string[] commands) => string.Concat(commands.Select(Host.Do));

	public static void Frames(int n) => StandInEngine.RunFrames(n);

	public static T Find<T>() where T : class => StandInEngine.Live().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

	public static GameObject[] Named(string prefix) => StandInEngine.Live().Where(g => g.name.StartsWith(prefix)).ToArray();

	/// <summary>A private field of the game's own code, read as the test's witness.</summary>
	public static T Field<T>(object o, string name) =>
		(T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
}
