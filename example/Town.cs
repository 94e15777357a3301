/*
 * Holds the parts shared by the three driving scenes. PlayScene builds the player object MyCar
 * with the scene's controller, object and car components, its child camera, the GUI canvas, the
 * ads and the town's templates; the builders pick which component types via generics and set
 * fields through dynamic. Building makes one template per name in Buildings: a box with a tag from
 * TagOf, plus per-name extra components. EndScreen and the scene03 and scene04 builders run after
 * PlayScene and add to what it returned. The dynamic field names must exist on the chosen
 * component types, or the assignment throws at run time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The play scenes' shared contents: the player, its camera and GUI, and the town's templates.</summary>
public static partial class Scenes
{
	/// <summary>The building templates in getModel's order, named by their captions.</summary>
	static readonly string[] Buildings = {
		"ApartmentB 01", "ApartmentB 02", "ApartmentB 03", "Building 01", "Building 02", "Building 03",
		"Skyscraper 01", "Skyscraper 02", "Skyscraper 03", "Pyramid", "Hill", "Pond", "Church", "Gas tank",
		"Moai", "Ferris wheel", "Windmill", "Fountain", "House 01", "House 02", "House 03", "House 04",
		"House 05", "House 06", "Square House 01", "Square House 02", "Square House 03", "Square House 04",
		"Square House 05", "Square House 06", "Old House 01", "Old House 02", "Old House 03", "Apartment 01",
		"Apartment 02", "Apartment 03", "Hospital", "Police", "Convenience store", "School", "Toy store",
		"Post office", "Tower 01", "Tower 02", "Tower 03", "Forest 01", "Forest 02", "Christmas tree" };

	/// <summary>
	/// Maps a caption to its tag. Any name not listed falls through to hitobj_updown, for example
	/// "House 01" or "Skyscraper 02". "Tower 03" gets a different tag from the other two towers.
	/// </summary>
	static string TagOf(string name)
	{
		switch (name)
		{
		case "Pyramid": case "Hill": return "ClimbOk";
		case "Church": return "hitobj_kyokai";
		case "Moai": return "hitobj_moai";
		case "Ferris wheel": case "Windmill": return "hitobj_roll";
		case "Fountain": return "hitobj_funsui";
		case "Hospital": return "hitobj_hospital";
		case "Police": return "hitobj_police";
		case "Post office": return "hitobj_postoffice";
		case "School": return "hitobj_school";
		case "Tower 01": case "Tower 02": return "hitobj_tower";
		case "Tower 03": return "hitobj_tower_outer";
		case "Forest 01": case "Forest 02": case "Christmas tree": return "hitobj_tree";
		}
		return "hitobj_updown";
	}

	/// <summary>A small cube, w wide and h high, standing on y = 0.</summary>
	static Mesh Cube(float w, float h)
	{
		var m = new Mesh();
		// s is half the width. For example, w = 6 gives s = 3, so the footprint spans −3 to 3 in x
		// and z, and y runs from 0 to h.
		float s = w / 2;
		// Corners 0 to 3 lie on the z = −s face and 4 to 7 on the z = +s face; each face's first
		// two corners are at y = 0 and the last two at y = h.
		m.vertices = new[] {
			new Vector3(-s, 0, -s), new Vector3(s, 0, -s), new Vector3(s, h, -s), new Vector3(-s, h, -s),
			new Vector3(-s, 0, s), new Vector3(s, 0, s), new Vector3(s, h, s), new Vector3(-s, h, s) };
		// There are 36 indices, making 12 triangles, two for each of the six faces, all over the
		// eight shared corners.
		m.triangles = new[] { 0, 2, 1, 0, 3, 2, 1, 6, 5, 1, 2, 6, 5, 7, 4, 5, 6, 7, 4, 3, 0, 4, 7, 3, 3, 6, 2, 3, 7, 6, 4, 1, 5, 4, 0, 1 };
		// There is one UV per corner because corners are shared between faces; the front and back
		// faces get the full 0 to 1 square.
		m.uv = new[] { Vector2.zero, Vector2.right, new Vector2(1, 1), Vector2.up, Vector2.zero, Vector2.right, new Vector2(1, 1), Vector2.up };
		return m;
	}

	/// <summary>A meshed object; with a collider when the car can touch it.</summary>
	static GameObject Solid(string name, GameObject parent, string tag, float w, float h, bool collider = true)
	{
		var g = Obj(name, parent);
		// The tag is set even when there is no collider, so Untagged is passed for parts that only
		// rotate or decorate.
		g.tag = tag;
		if (collider)
		{
			var bc = g.AddComponent<BoxCollider>();
			// The box matches the mesh: w in x and z, with its centre raised by h / 2 so it also
			// stands on y = 0. For example, the lamp (0.3, 3) gets size (0.3, 3, 0.3) and centre
			// (0, 1.5, 0).
			bc.size = new Vector3(w, h, w);
			bc.center = new Vector3(0, h / 2, 0);
		}
		g.AddComponent<MeshFilter>().mesh = Cube(w, h);
		// Each solid gets its own new Material.
		g.AddComponent<MeshRenderer>().material = new Material();
		return g;
	}

	static ParticleSystem Particles(string name, GameObject parent) => Obj(name, parent).AddComponent<ParticleSystem>();

	static GameObject Car(string name, GameObject templates)
	{
		var c = Solid(name, templates, "hitobj_car", 1, 1);
		// The 1×1 cube is scaled to 0.2, and its collider is on the same object.
		c.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		return c;
	}

	static GameObject Building(string name, GameObject templates, GameObject car)
	{
		// Only names beginning with "Tower" or "Skyscraper" are 20 high; all others, "Building 01"
		// included, are 6 high. Every footprint is 6 wide.
		float h = name.StartsWith("Tower") || name.StartsWith("Skyscraper") ? 20 : 6;
		var g = Solid(name, templates, TagOf(name), 6, h);
		switch (name)
		{
		case "Moai":
			g.AddComponent<roll_moai>();
			break;
		case "Ferris wheel":
			var wheel = g.AddComponent<roll_kanransya>();
			// The axis sits 4 above the wheel's base, and the eight gondolas are small boxes
			// without colliders.
			wheel.rollPointObj = Obj("axis", g, new Vector3(0, 4, 0));
			wheel.rollObjs = new GameObject[8];
			// "kago0" + (i + 1) gives kago01 to kago08; the fixed "0" suits only counts up to 9.
			for (int i = 0; i < 8; i++) wheel.rollObjs[i] = Solid("kago0" + (i + 1), g, "Untagged", 0.5f, 0.5f, false);
			wheel.rollDeg = 10f;
			wheel.rollR = 3f;
			break;
		case "Windmill":
			var mill = g.AddComponent<roll_fuusya>();
			mill.rollObj = Solid("wing", g, "Untagged", 4, 0.2f, false);
			// The wing and the object given as rollPointObj are placed at the same local point,
			// (0, 5, −1).
			mill.rollObj.transform.localPosition = new Vector3(0, 5, -1);
			mill.rollPointObj = Solid("etc", g, "Untagged", 1, 1, false);
			mill.rollPointObj.transform.localPosition = new Vector3(0, 5, -1);
			mill.rollDeg = 30f;
			break;
		case "Fountain":
			Particles("funsui", g);
			break;
		case "Hospital":
		case "Police":
		case "Post office":
			// The three service buildings each get a move_car that uses the shared car template
			// and three local points, starting 5 ahead and ending at (5, 0, 10).
			var mc = g.AddComponent<move_car>();
			mc.prehabTargetCar = car;
			mc.localMovePos = new[] { new Vector3(0, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, 10) };
			mc.MovePerTime = 3f;
			mc.RollPerTime = 5f;
			break;
		case "Forest 01":
		case "Forest 02":
		case "Christmas tree":
			// The tree templates carry two particle systems, leaves and birds, as children.
			var pt = g.AddComponent<particle_tree>();
			pt.par = Particles("leaves", g);
			pt.par2 = Particles("birds", g);
			break;
		}
		return g;
	}

	/// <summary>The AdAndroid object with its banner parts; the banner lies over the inputter.</summary>
	static AdAndroid Ads(RectTransform back, RectTransform front, GameObject canvas)
	{
		// Builds the AdAndroid object with its ad IDs and banner parts. The banner's image and
		// inputter are made after the inputter in the same canvas; its clicks call the ad object's
		// ClickTelvorioBanner by name.
		var ad = Obj("AdAndroid").AddComponent<AdAndroid>();
		ad.AppNo = "36";
		ad.Admob_Banner = "admob-banner";
		ad.Admob_InterS = "admob-interstitial";
		ad.imb_pid = "imb-publisher";
		ad.imb_mid = "imb-media";
		ad.imb_sid = "imb-spot";
		// The nend banner component sits on a child of the ad object.
		ad.csNendAdBnr = Obj("NendAdBanner", ad.gameObject).AddComponent<NendUnityPlugin.AD.NendAdBanner>();
		ad.MyBannerBack = back;
		ad.MyBannerFront = front;
		// The banner spans the full canvas width and is 90 high, the same height as MyBannerFront.
		ad.bannerImg = Img("banner", canvas, 0, 0, W, 90);
		ad.bannerBtn = ad.bannerImg.gameObject.AddComponent<BannerInputter>();
		ad.bannerBtn.callObject = ad.gameObject;
		ad.bannerBtn.methodName = "ClickTelvorioBanner";
		// There are six sprites, each 640×100.
		ad.backGroundBanners = Sps(6, 640, 100);
		return ad;
	}

	/// <summary>
	/// The player "MyCar" with the scene's controller, objCtrler and carCtrler, its camera, the GUI, the
	/// inputter, and the town's templates. Returns the controller (its fields are wired by name).
	/// </summary>
	static dynamic PlayScene<TCon, TObj, TCar>(out dynamic obj, out dynamic carCon, out GameObject templates)
		where TCon : MonoBehaviour, new() where TObj : MonoBehaviour, new() where TCar : MonoBehaviour, new()
	{
		templates = StandInEngine.Template(Obj("Templates"));
		var p = Obj("MyCar");
		dynamic con = p.AddComponent<TCon>();
		obj = p.AddComponent<TObj>();
		carCon = p.AddComponent<TCar>();
		var rb = p.AddComponent<Rigidbody>();
		rb.drag = 0.5f;
		rb.angularDrag = 2f;

		Camera cam = Cam("Main Camera", p);
		cam.transform.localPosition = new Vector3(0, 2, -5);
		cam.transform.localRotation = Quaternion.Euler(12.5f, 0, 0);
		con.cam = cam;
		con.openingRoll = Obj("openingRoll");
		con.csMainSound = Sound();
		con.asBgm = Bgm();
		con.opEndBgm = new AudioClip();

		Canvas cnv = Cnv("Canvas");
		GameObject cv = cnv.gameObject;
		con.cnv = cnv;
		var inp = Rect("inputter", cv, 0, 0, W, H).gameObject.AddComponent<inputter>();
		inp.call_PushBtn = p;
		con.GUI_Handle = Img("GUI_Handle", cv, 810, 310, 300, 300).rectTransform;
		RectTransform lever = Rect("GUI_Lever", cv, 1660, 0, 220, 220);
		con.GUI_Lever = lever;
		con.GUI_Lever_Img = Img("LeverChange", lever.gameObject, 0, 0, 220, 220);
		con.sprite_lever = Sps(2);
		con.GUI_Eye_Img = Img("ChangeCamera", cv, 1660, 1020, 220, 220);
		Img("ButtonBack", cv, 40, 1100, 140, 140);
		con.MyBannerBack = Rect("MyBannerBack", cv, 0, 0, 0, 110);
		con.MyBannerFront = Rect("MyBannerFront", cv, 0, 0, 0, 90);
		con.csAd = Ads(con.MyBannerBack, con.MyBannerFront, cv);

		obj.parentGo = Obj("Town");
		var earth = Obj("earth");
		earth.tag = "earth";
		earth.AddComponent<BoxCollider>().size = new Vector3(100, 0.2f, 100);
		obj.earth = earth;
		GameObject car = Car("Car", templates);
		var objs = new GameObject[Buildings.Length];
		for (int i = 0; i < objs.Length; i++) objs[i] = Building(Buildings[i], templates, car);
		obj.objs = objs;
		obj.roads = new[] { Obj("road straight", templates), Obj("road curve", templates), Obj("road T", templates), Obj("road cross", templates) };
		obj.bases = new[] { Obj("base 01", templates), Obj("base 02", templates) };
		obj.gaitou = new[] { Solid("Lamp", templates, "hitobj_gaitou", 0.3f, 3) };
		var destro = Obj("particle_destroObj", templates);
		destro.AddComponent<ParticleSystem>();
		destro.AddComponent<particle_destroy>().endTime = 2f;
		obj.particle_destroObj = destro;

		carCon.carMains = new[] { Car("MyCar model", templates) };
		carCon.cars = new[] { car, Car("Truck", templates) };
		return con;
	}

	// --- scene01: free drive -----------------------------------------------------------------

	static void Scene01()
	{
		// PlayScene builds everything scene01 needs, so all three out values are discarded.
		PlayScene<controller, objCtrler, carCtrler>(out _, out _, out _);
	}
}

public static partial class Scenes
{
	/// <summary>The title image, the counter, and the end title with its button, of scene03 and scene04.</summary>
	static void EndScreen(dynamic con)
	{
		// con.cnv must already be set, so this must run after PlayScene. The cast from dynamic
		// throws if the field is missing or not a Canvas.
		GameObject cv = ((Canvas)con.cnv).gameObject;
		// Some of these go in as Image or Text and others as RectTransform; the controller's field
		// types must match, or the dynamic assignment fails at run time.
		con.GUI_titleImage = Img("titleImage", cv, 460, 440, 1000, 400);
		con.GUI_txt = Txt("zanText", cv, 40, 1160, 900, 100);
		con.GUI_endTitleImage = Img("endTitleImage", cv, 460, 540, 1000, 400).rectTransform;
		con.GUI_endTitleBtn = Img("endTitleBtn", cv, 760, 300, 400, 160).rectTransform;
	}

	// --- scene03: demolition -----------------------------------------------------------------

	static void Scene03()
	{
		// Scene03 keeps obj and templates to add the objKaitai template.
		dynamic con = PlayScene<controller03, objCtrler03, carCtrler03>(out dynamic obj, out _, out GameObject templates);
		EndScreen(con);
		// The objKaitai template lives under templates with its own mesh filter and renderer, and
		// objCtrler03 receives its GameObject as preObjKaitai.
		var k = Obj("objKaitai", templates).AddComponent<objKaitai>();
		k.ms = k.gameObject.AddComponent<MeshFilter>();
		k.msR = k.gameObject.AddComponent<MeshRenderer>();
		obj.preObjKaitai = k.gameObject;
	}
}

public static partial class Scenes
{
	// --- scene04: chick chase ----------------------------------------------------------------

	static void Scene04()
	{
		// carCon is kept to reach the player's car model; templates is not used afterwards.
		dynamic con = PlayScene<controller04, objCtrler04, carCtrler04>(out _, out dynamic carCon, out GameObject templates);
		EndScreen(con);
		// PlayScene makes the camera a child of MyCar, so this is the player object; the
		// chick-catch particle is attached to it.
		GameObject p = ((Camera)con.cam).transform.parent.gameObject;

		// the player's car carries the net
		GameObject main = ((GameObject[])carCon.carMains)[0];
		// The net hangs from the first car model in a chain: lrChanger, then hand at (0.5, 0.5,
		// 0), then a 0.5 box without a collider.
		var ami = main.AddComponent<amiSwing>();
		ami.lrChanger = Obj("lrChanger", main);
		ami.hand = Obj("hand", ami.lrChanger, new Vector3(0.5f, 0.5f, 0));
		ami.ami = Solid("ami", ami.hand, "Untagged", 0.5f, 0.5f, false);

		// the opening: the cage ahead of the car on the road at z = 10, the car that hits it, and the camera's mark
		var kago = Obj("kago", null, new Vector3(0, 0, 10)).AddComponent<openKago>();
		// The three cage walls are thin 0.1×1 boxes without colliders, left at the cage's origin.
		kago.kagoL = Solid("kagoL", kago.gameObject, "Untagged", 0.1f, 1, false);
		kago.kagoR = Solid("kagoR", kago.gameObject, "Untagged", 0.1f, 1, false);
		kago.kagoB = Solid("kagoB", kago.gameObject, "Untagged", 0.1f, 1, false);
		con.csKago = kago;
		// This camera mark stands at (4, 3, 4), turned 20° down and −45° about y, so it faces the
		// cage at z = 10 from the side.
		var cam = Obj("opCamPos", null, new Vector3(4, 3, 4));
		cam.transform.localRotation = Quaternion.Euler(20, -45, 0);
		con.opCamPos = cam;
		// This car has no collider and starts at the world origin.
		con.hikinigeCar = Solid("hikinigeCar", null, "Untagged", 1, 1, false);
		// All three points lie at z = 11, one unit past the cage, with x at −20, −1 and −3.
		con.opHikiHitPos1 = Obj("opHikiHitPos1", null, new Vector3(-20, 0, 11));
		con.opHikiHitPos2 = Obj("opHikiHitPos2", null, new Vector3(-1, 0, 11));
		con.opHikiHitPos3 = Obj("opHikiHitPos3", null, new Vector3(-3, 0, 11));

		// ten chicks in the cage
		GameObject flock = Obj("hiyokos", null, new Vector3(0, 0, 10));
		// The flock shares the cage's position, so each chick's local position below is relative
		// to the cage.
		var chicks = new hiyoko[10];
		for (int i = 0; i < chicks.Length; i++)
		{
			// Unlike the cage parts, each chick keeps its box collider and the hiyoko tag.
			var h = Solid("hiyoko", flock, "hiyoko", 0.3f, 0.3f).AddComponent<hiyoko>();
			// The column is i % 5, giving x = −0.4, −0.2, 0, 0.2 and 0.4; i < 5 puts a chick in
			// the row at z = −0.2 and the rest at z = 0.2. For example, i = 7 lands at (0, 0.16,
			// 0.2).
			h.transform.localPosition = new Vector3(-0.4f + 0.2f * (i % 5), 0.16f, i < 5 ? -0.2f : 0.2f);
			h.wingL = Obj("wingL", h.gameObject);
			h.wingR = Obj("wingR", h.gameObject);
			h.regL = Obj("regL", h.gameObject);
			h.regR = Obj("regR", h.gameObject);
			h.particle = Particles("particle", h.gameObject);
			// The Rigidbody is kinematic, so physics does not move the chick.
			h.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			chicks[i] = h;
		}
		// The array keeps creation order, so index i is the chick at the position computed for i.
		con.csHiyokos = chicks;
		con.parHiyokoGet = Particles("parHiyokoGet", p);
	}
}
