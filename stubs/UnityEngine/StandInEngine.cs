// The engine stand-in's own API (not Unity's): the host registers scene contents, loads a scene, runs
// frames, feeds input and collisions, and tests reset the world. It also holds the frame loop that
// calls the game's MonoBehaviours as Unity's player loop would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
	public static class StandInEngine
	{
		const float FrameTime = 1f / 60f, FixedTime = 0.02f;

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static int frame;
		internal static string pendingScene;
		static float fixedTime;
		static bool loading;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The scene last loaded.</summary>
		public static string SceneName { get; private set; }
		/// <summary>Set by Application.Quit: the host's run ends.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Errors logged (Debug.LogError and exceptions thrown by the game's code).</summary>
		public static int Errors { get; internal set; }
		/// <summary>Display density that the Android bridge answers (1 unless set).</summary>
		public static float Density { get; set; } = 1f;
		public static SystemLanguage Language { set => Application.systemLanguage = value; }
		public static bool Online { set => Application.internetReachability = value ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		public static Vector3 MousePosition { set => Input.mousePosition = value; }

		static StandInEngine() => Reset();

		/// <summary>Destroys every object and sets time, input, settings and PlayerPrefs back to a new run.</summary>
		public static void Reset()
		{
			foreach (var g in roots.ToArray()) DestroyNow(g);
			roots.Clear();
			destroyQueue.Clear();
			PlayerPrefs.values.Clear();
			nextKeys.Clear();
			Input.down.Clear();
			frame = 0;
			fixedTime = Time.time = 0f;
			Time.deltaTime = FrameTime;
			pendingScene = SceneName = null;
			QuitRequested = false;
			Errors = 0;
			Density = 1f;
			Screen.width = 1920;
			Screen.height = 1280;
			Language = SystemLanguage.English;
			Online = true;
			MousePosition = Vector3.zero;
		}

		/// <summary>The components of g, for the host's button presses.</summary>
		public static IEnumerable<Component> Components(GameObject g) => g.components.Where(c => !c.destroyed).ToList();

		/// <summary>The saved PlayerPrefs, for the host's print.</summary>
		public static IEnumerable<KeyValuePair<string, object>> Prefs => PlayerPrefs.values;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		/// <summary>Makes an object (a UI one has a RectTransform) under parent, or at the root.</summary>
		public static GameObject NewObject(string name, GameObject parent = null, bool ui = false)
		{
			var g = new GameObject(name, ui);
			if (parent is null) roots.Add(g);
			else { g.template = parent.template; g.transform.SetParent(parent.transform, false); }
			return g;
		}

		/// <summary>Takes an object and its children out of the scene: a template (prefab) to instantiate.</summary>
		public static GameObject Template(GameObject g)
		{
			g.template = true;
			foreach (var c in g.transform.children) Template(c.gameObject);
			return g;
		}

		/// <summary>The live objects of the scene in hierarchy order (templates left out).</summary>
		public static IEnumerable<GameObject> Live()
		{
			foreach (var r in roots.ToArray())
				if (!r.template && !r.destroyed)
					foreach (var g in Tree(r)) yield return g;
		}

		static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (var c in g.transform.children.ToArray())
				foreach (var d in Tree(c.gameObject)) yield return d;
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			foreach (var g in roots.ToArray()) if (!g.keep) DestroyNow(g);
			SceneName = name;
			loading = true;
			try { build(); } finally { loading = false; }
			foreach (var g in roots.ToArray()) Wake(g);
		}

		/// <summary>The Android back key, down during the next frame.</summary>
		public static void PressKey(KeyCode key) => nextKeys.Add(key);

		/// <summary>self touches other: OnCollisionEnter on self's components.</summary>
		public static void Collide(GameObject self, GameObject other) => self.SendMessage("OnCollisionEnter", new Collision(other));

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++) Frame();
		}

		static void Frame()
		{
			frame++;
			Time.time += FrameTime;
			Input.down.Clear();
			Input.down.UnionWith(nextKeys);
			nextKeys.Clear();
			for (int k = 0; k < 10 && Behaviours().Any(b => b.awoken && !b.started); k++)
				foreach (var b in Behaviours().Where(b => b.awoken && !b.started).ToList())
				{
					b.started = true;
					Call(b, "Start");
				}
			while (fixedTime + FixedTime <= Time.time + 1e-5f)
			{
				fixedTime += FixedTime;
				Time.deltaTime = FixedTime;
				foreach (var b in Behaviours().Where(b => b.started).ToList()) if (Usable(b)) Call(b, "FixedUpdate");
				foreach (var g in Live().Where(g => g.activeInHierarchy).ToList())
					g.GetComponent<Rigidbody>()?.Step(FixedTime);
				Time.deltaTime = FrameTime;
			}
			foreach (var b in Behaviours().Where(b => b.started).ToList()) if (Usable(b)) Call(b, "Update");
			foreach (var b in Behaviours().ToList())
			{
				foreach (var co in b.coroutines.ToArray()) if (co.Ready) co.Step();
				b.coroutines.RemoveAll(co => co.done);
			}
			foreach (var b in Behaviours().Where(b => b.started).ToList()) if (Usable(b)) Call(b, "OnGUI");
			foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			Input.down.Clear();
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
		}

		static bool Usable(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		static IEnumerable<MonoBehaviour> Behaviours() =>
			Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => !b.destroyed && b.enabled);

		/// <summary>Awake on the components of g and its children that are active and not yet awake.</summary>
		internal static void Wake(GameObject g)
		{
			if (loading || g.template || g.destroyed || !g.activeInHierarchy) return;
			foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
				if (!b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
			foreach (var c in g.transform.children.ToList()) Wake(c.gameObject);
		}

		static void Call(MonoBehaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out var m))
			{
				for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(b, null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (var c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
				var p = g.transform.parent;
				if (p is null) roots.Remove(g); else p.children.Remove(g.transform);
				foreach (var c in g.components) c.destroyed = true;
			}
			else if (o is Component c && !(o is Transform)) c.gameObject.components.Remove(c);
			o.destroyed = true;
		}

		/// <summary>Copies g with its children and components; fields pointing into g's hierarchy are pointed into the copy's.</summary>
		internal static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map)
		{
			GameObject copy = Copy(g, null, map);
			foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(c);
						if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
						else if (v is Object[] a && a.Any(e => !(e is null) && map.ContainsKey(e)))
						{
							var b = (Object[])a.Clone();
							for (int i = 0; i < b.Length; i++) if (!(b[i] is null) && map.TryGetValue(b[i], out var e)) b[i] = e;
							f.SetValue(c, b);
						}
					}
			return copy;
		}

		static GameObject Copy(GameObject g, GameObject parent, Dictionary<Object, Object> map)
		{
			var copy = NewObject(g.name, parent, g.transform is RectTransform);
			copy.template = false;
			copy.tag = g.tag;
			copy.SetActiveQuiet(g.activeSelf);
			copy.transform.CopyPose(g.transform);
			map[g] = copy;
			map[g.transform] = copy.transform;
			foreach (var c in g.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var n = (Component)c.Clone();
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (var c in g.transform.children.ToList()) Copy(c.gameObject, copy, map);
			return copy;
		}
	}
}
