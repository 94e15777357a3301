using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Does the engine's and the device's part of a run: scenes, frames, buttons, touches, keys, hits.</summary>
public static class Host
{
	public static bool Quit => StandInEngine.QuitRequested;

	/// <summary>A new run: the world reset, the scenes registered, scene00Base loaded.</summary>
	public static void Boot(int? seed = null)
	{
		StandInEngine.Reset();
		// Boot clears this so that a touch in the new run never goes to an object from the
		// previous run.
		pressed = null;
		// The seed is set before the scenes are built, so random choices repeat. Without a seed,
		// the random state is left as it is.
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		Scenes.Register();
		StandInEngine.LoadScene("scene00Base");
	}

	public static string Do(string line)
	{
		// A blank line leaves a empty and a[0] throws, which is why Program skips blank lines. A
		// missing argument throws the same way.
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (a[0])
		{
		case "frames":
			StandInEngine.RunFrames(int.Parse(a[1]));
			return "scene " + StandInEngine.SceneName + (Quit ? " (quit)" : "") + "\n";
		case "click":
			return Click(a[1]);
		case "down":
		case "drag":
		case "up":
			// The invariant culture makes "1.5" parse the same way under any locale.
			return Touch(a[0], float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
		case "key":
			// Any argument is ignored and Escape is always pressed. The key is down only during
			// the next frame, so frames must follow before the game sees it.
			StandInEngine.PressKey(KeyCode.Escape);
			return "back key\n";
		case "hit":
			// The command word is cut off the trimmed line, so a name that contains spaces stays
			// whole.
			return Hit(line.Trim().Substring(a[0].Length).TrimStart());
		case "print":
			return Print();
		}
		return "unknown command: " + line + "\n";
	}

	/// <summary>A UI Button press: the shown button named METHOD calls METHOD on the live component that has it.</summary>
	static string Click(string method)
	{
		if (!StandInEngine.Live().Any(g => g.name == method && Active(g))) return "no button " + method + " is shown\n";
		// The method is searched for on every live component in hierarchy order, not only on the
		// button. The first public parameterless match is invoked.
		foreach (var g in StandInEngine.Live())
			foreach (var c in StandInEngine.Components(g))
			{
				var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
				if (m == null) continue;
				m.Invoke(c, null);
				return "clicked " + c.GetType().Name + "." + method + "\n";
			}
		return "no live component has " + method + "\n";
	}

	/// <summary>Lower-left corner of a UI rect on the screen: its anchoredPosition plus its parents'.</summary>
	static Vector2 Corner(Transform t)
	{
		Vector2 v = Vector2.zero;
		// Non-rect transforms are skipped. For example, a child at (10,20) under a panel at
		// (100,0) gives (110,20); anchors and pivots are not applied.
		for (; t != null; t = t.parent) if (t is RectTransform r) v += r.anchoredPosition;
		return v;
	}

	static GameObject pressed;

	/// <summary>
	/// A touch: the topmost live UI element under the point that handles it gets the down; as in
	/// Unity's event system, the drags and the up go to the element that got the down.
	/// </summary>
	static string Touch(string kind, float x, float y)
	{
		StandInEngine.MousePosition = new Vector3(x, y, 0);
		GameObject target = null;
		// Drags and ups go to the pressed object while it stays active. Otherwise they fall back
		// to the hit test below.
		if (kind != "down" && pressed != null && Active(pressed)) target = pressed;
		else
			foreach (var g in StandInEngine.Live())
			{
				if (!(g.transform is RectTransform r) || !Active(g) || Handler(g, kind) == null) continue;
				Vector2 c = Corner(r);
				// The edges count as inside. A later object in hierarchy order overwrites an
				// earlier match, so the last one is taken as the topmost.
				if (x >= c.x && x <= c.x + r.sizeDelta.x && y >= c.y && y <= c.y + r.sizeDelta.y) target = g;
			}
		// A down records its target, which may be null. An up clears it and a drag keeps it.
		pressed = kind == "up" ? null : kind == "down" ? target : pressed;
		var h = target == null ? null : Handler(target, kind);
		if (h == null) return kind + " " + x + " " + y + ": nothing\n";
		var e = new PointerEventData();
		if (kind == "down") ((IPointerDownHandler)h).OnPointerDown(e);
		else if (kind == "drag") ((IDragHandler)h).OnDrag(e);
		else ((IPointerUpHandler)h).OnPointerUp(e);
		return kind + " " + x + " " + y + ": " + target.name + "\n";
	}

	static Component Handler(GameObject g, string kind) =>
		kind == "down" ? (Component)g.GetComponent<IPointerDownHandler>() : kind == "drag" ? (Component)g.GetComponent<IDragHandler>() : (Component)g.GetComponent<IPointerUpHandler>();

	static bool Active(GameObject g)
	{
		for (Transform t = g.transform; t != null; t = t.parent) if (!t.gameObject.activeSelf) return false;
		return true;
	}

	public static GameObject Player => GameObject.Find("MyCar");

	/// <summary>The player's car touches the nearest live object whose name starts with NAME.</summary>
	static string Hit(string name)
	{
		GameObject p = Player;
		if (p == null) return "no player\n";
		GameObject best = null;
		float d = float.MaxValue;
		foreach (var g in StandInEngine.Live())
		{
			// The car's own parts are skipped. Names are compared as an ordinal prefix.
			if (!g.name.StartsWith(name, StringComparison.Ordinal) || !Active(g) || Under(g.transform, p.transform)) continue;
			float dd = Vector3.Distance(g.transform.position, p.transform.position);
			// Because the comparison is strict, the first of several equally near objects wins.
			if (dd < d) { d = dd; best = g; }
		}
		if (best == null) return "nothing named " + name + "\n";
		StandInEngine.Collide(p, best);
		return "hit " + best.name + " at " + best.transform.position + "\n";
	}

	static bool Under(Transform t, Transform root)
	{
		for (; t != null; t = t.parent) if (t == root) return true;
		return false;
	}

	static string Print()
	{
		var s = new StringBuilder();
		s.Append("scene ").Append(StandInEngine.SceneName).Append('\n');
		// Prefs are sorted by key, and newlines are escaped so each entry stays on one output
		// line.
		foreach (var kv in StandInEngine.Prefs.OrderBy(kv => kv.Key)) s.Append("pref ").Append(kv.Key).Append('=').Append(kv.Value.ToString().Replace("\n", "\\n")).Append('\n');
		foreach (var g in StandInEngine.Live().Where(Active))
		{
			// When an object has both, its Text wins over its GUIText.
			string text = g.GetComponent<Text>()?.text ?? g.GetComponent<GUIText>()?.text;
			if (text != null) s.Append("text ").Append(g.name).Append(": ").Append(text.Replace("\n", "\\n")).Append('\n');
		}
		Image banner = GameObject.Find("banner")?.GetComponent<Image>();
		// A banner with no sprite prints "none". A sprite whose name is null prints "background".
		if (banner != null) s.Append("banner ").Append(banner.sprite == null ? "none" : banner.sprite.name ?? "background").Append(' ').Append(banner.color).Append('\n');
		GameObject p = Player;
		if (p != null) s.Append("player ").Append(p.transform.position).Append(" yaw ").Append(p.transform.rotation.eulerAngles.y.ToString("F1")).Append('\n');
		foreach (var grp in StandInEngine.Live().Where(Active).GroupBy(g => g.name).OrderBy(g => g.Key, StringComparer.Ordinal))
			s.Append("objects ").Append(grp.Key).Append(" x").Append(grp.Count()).Append('\n');
		return s.ToString();
	}
}
