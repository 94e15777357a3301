/*
 * Builds each scene's objects in code. Register pairs every scene name with its builder method.
 * The helpers make named objects, RectTransforms placed by anchoredPosition and sizeDelta,
 * full-size canvases, blank sprites, an orthographic camera and the two sound objects that every
 * controller takes. scene00Base holds only its boot script and the FadeManager. The title scene
 * lays out its backgrounds, logo, buttons and setting canvas, and stores the pieces in
 * controller00's fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the scene files would hold: each scene's objects, wired as the scripts read them. Art (sprites,
/// clips, textures, meshes, materials) is a blank placeholder.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// These are the layout units of every canvas: Cnv makes each one a W×H rect at the origin, and
	/// the play scenes size the inputter and banner from the same values.
	/// </summary>
	public const float W = 1920, H = 1280;

	/// <summary>
	/// Each name is paired with the static method that builds that scene; six are registered, and
	/// scene02 through scene04 are defined in other parts of this partial class.
	/// </summary>
	public static void Register()
	{
		StandInEngine.RegisterScene("scene00Base", Scene00Base);
		StandInEngine.RegisterScene("scene00Title", Scene00Title);
		StandInEngine.RegisterScene("scene01", Scene01);
		StandInEngine.RegisterScene("scene02", Scene02);
		StandInEngine.RegisterScene("scene03", Scene03);
		StandInEngine.RegisterScene("scene04", Scene04);
	}

	// --- helpers -------------------------------------------------------------------------------

	static GameObject Obj(string name, GameObject parent = null) => StandInEngine.NewObject(name, parent);

	/// <summary>
	/// This overload also sets the local position, relative to the parent, or to the world when the
	/// parent is null.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, Vector3 localPosition)
	{
		var g = StandInEngine.NewObject(name, parent);
		g.transform.localPosition = localPosition;
		return g;
	}

	static RectTransform Rect(string name, GameObject parent, float x, float y, float w, float h)
	{
		// The true argument makes NewObject give a RectTransform. The cast throws
		// InvalidCastException if the transform is anything else.
		var r = (RectTransform)StandInEngine.NewObject(name, parent, true).transform;
		r.anchoredPosition = new Vector2(x, y);
		r.sizeDelta = new Vector2(w, h);
		return r;
	}

	static Image Img(string name, GameObject parent, float x, float y, float w, float h) =>
		Rect(name, parent, x, y, w, h).gameObject.AddComponent<Image>();

	static Text Txt(string name, GameObject parent, float x, float y, float w, float h) =>
		Rect(name, parent, x, y, w, h).gameObject.AddComponent<Text>();

	static Canvas Cnv(string name)
	{
		// The canvas has no parent, so it is a root object. Every canvas is 1920×1280 at (0, 0).
		return Rect(name, null, 0, 0, W, H).gameObject.AddComponent<Canvas>();
	}

	/// <summary>
	/// The texture size is truncated to int while the sprite rect keeps the floats, and the pivot
	/// is at (0, 0). For example, Sp(760, 280) gives a 760×280 texture with a rect of the same
	/// size.
	/// </summary>
	static Sprite Sp(float w = 128, float h = 128) => Sprite.Create(new Texture2D((int)w, (int)h, TextureFormat.ARGB32, false), new UnityEngine.Rect(0, 0, w, h), Vector2.zero);

	/// <summary>
	/// Each element is a separate Sprite on its own texture, and n = 0 gives an empty array.
	/// </summary>
	static Sprite[] Sps(int n, float w = 128, float h = 128)
	{
		var a = new Sprite[n];
		for (int i = 0; i < n; i++) a[i] = Sp(w, h);
		return a;
	}

	static Camera Cam(string name, GameObject parent = null)
	{
		var c = Obj(name, parent).AddComponent<Camera>();
		// All cameras built here share orthographic size 5.
		c.orthographicSize = 5f;
		return c;
	}

	static mainSound Sound()
	{
		var g = Obj("mainSound");
		var s = g.AddComponent<mainSound>();
		// Both AudioSources sit on the same mainSound object.
		s.as1 = g.AddComponent<AudioSource>();
		s.as2 = g.AddComponent<AudioSource>();
		// SEs holds 25 blank clips, so indexes 0 to 24 are filled.
		s.SEs = new AudioClip[25];
		for (int i = 0; i < s.SEs.Length; i++) s.SEs[i] = new AudioClip();
		return s;
	}

	static AudioSource Bgm()
	{
		var a = Obj("BGM").AddComponent<AudioSource>();
		a.clip = new AudioClip();
		// Only the BGM source loops; the mainSound sources keep their defaults.
		a.loop = true;
		return a;
	}

	// --- scene00Base: the boot scene ---------------------------------------------------------

	static void Scene00Base()
	{
		// The boot scene holds just these two scripts, with no camera or canvas.
		Obj("scene00Base").AddComponent<scene00Base>();
		Obj("FadeManager").AddComponent<FadeManager>();
	}

	// --- scene00Title -------------------------------------------------------------------------

	static void Scene00Title()
	{
		var c = Obj("controller00").AddComponent<controller00>();
		c.cam = Cam("Main Camera");
		c.cnv = Cnv("Canvas");
		GameObject cv = c.cnv.gameObject;
		c.csMainSound = Sound();
		c.asBgm = Bgm();

		c.rectT = new RectTransform[4];
		// x = −320 + 640·i gives −320, 320, 960 and 1600. Each step equals the 640 width, so
		// neighbours abut, and the strip runs from −320 to 2240, wider than the 1920 canvas.
		for (int i = 0; i < 4; i++) c.rectT[i] = Img("bg" + i, cv, -320 + 640 * i, 640, 640, 640).rectTransform;
		var logo = Img("logo", cv, 560, 820, 800, 300);
		// The logo carries two sprites for the two languages, 800×300 and 760×280, and myImage
		// points back at the logo's own Image.
		var lang = logo.gameObject.AddComponent<uguiChangeImageForLang>();
		lang.myImage = logo;
		lang.spJ = Sp(800, 300);
		lang.spE = Sp(760, 280);
		var bob = logo.gameObject.AddComponent<sinMove>();
		bob.recT = logo.rectTransform;

		string[] buttons = { "ButtonStart_Play1", "ButtonStart_Kaitai", "ButtonStart_Chaser", "ButtonStart_Make" };
		c.rectTBtns = new RectTransform[buttons.Length];
		// x = 160 + 420·i gives 160, 580, 1000 and 1420, so the 360-wide buttons leave 60 between
		// them. rectTBtns[i] follows the order of the names array.
		for (int i = 0; i < buttons.Length; i++) c.rectTBtns[i] = Img(buttons[i], cv, 160 + 420 * i, 200, 360, 200).rectTransform;
		c.imgSe = Img("ButtonSE", cv, 1520, 1100, 160, 160);
		c.imgBgm = Img("ButtonBGM", cv, 1700, 1100, 160, 160);
		// The setting button is created but not stored in any controller field.
		Img("ButtonSETTING", cv, 1340, 1100, 160, 160);
		c.spSe = Sps(4);
		c.spBgm = Sps(2);
		var f = Obj("fps").AddComponent<fps>();
		// The GUIText sits on the same object as fps.
		f.gtxt = f.gameObject.AddComponent<GUIText>();

		// The settings go on a second full-size canvas of their own.
		c.cnvSetting = Cnv("CanvasSetting");
		c.imgHandleShowType = Img("ButtonSETTING01", c.cnvSetting.gameObject, 760, 540, 400, 200);
		// There are three sprites for each language.
		c.spHandleShowTypeJ = Sps(3);
		c.spHandleShowTypeE = Sps(3);
	}
}
