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

static class Layout
{
	/// <summary>RDATA: 49 road codes (type*1000+turn), -1 for an empty cell; cells are (i, j) = (x, z).</summary>
	public static string Roads(params (int i, int j, int type, int turn)[] cells)
	{
		var a = Enumerable.Repeat("-1", 49).ToArray();
		foreach (var c in cells) a[c.j * 7 + c.i] = (c.type * 1000 + c.turn).ToString();
		return string.Join(",", a) + ",";
	}

	/// <summary>ODATA: 64 building codes (kind*1000+variant), -1 for an empty cell.</summary>
	public static string Lots(params (int i, int j, int code)[] cells)
	{
		var a = Enumerable.Repeat("-1", 64).ToArray();
		foreach (var c in cells) a[c.j * 8 + c.i] = c.code.ToString();
		return string.Join(",", a) + ",";
	}

	/// <summary>A play scene loaded with a stored layout (TYPE 1), as the town maker leaves it.</summary>
	public static void Load(string scene, string rdata, string odata)
	{
		Game.Boot();
		Game.Frames(130);
		PlayerPrefs.SetInt("TYPE", 1);
		PlayerPrefs.SetString("RDATA", rdata);
		PlayerPrefs.SetString("ODATA", odata);
		StandInEngine.LoadScene(scene);
		Game.Frames(1);
	}
}
