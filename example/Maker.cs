/*
 * Builds scene02's objects. A controller02 gets a camera at z = −10, a main canvas with the board,
 * frame, setting buttons, three play buttons and the eye mark, and a menu canvas with three
 * buttons. It also gets a blank sprite array for each panel category. A panel template and a
 * button particle go under the Templates object. The panel's touch rect points back to its panel,
 * and the controller keeps the panel's root as prehabPanel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	// --- scene02: the town maker -------------------------------------------------------------

	static void Scene02()
	{
		// The panel root and the particle below are both parented here rather than to the scene.
		GameObject templates = StandInEngine.Template(Obj("Templates"));
		var c = Obj("controller02").AddComponent<controller02>();
		c.cam = Cam("Main Camera");
		c.cam.transform.localPosition = new Vector3(0, 0, -10);
		c.cnv = Cnv("Canvas");
		GameObject cv = c.cnv.gameObject;
		c.csMainSound = Sound();
		c.asBgm = Bgm();

		// Each Img takes x, y, width and height, given as anchoredPosition and sizeDelta. The base
		// is a 1280 square at x = 596, next to a 480-wide frame at x = 0.
		c.rectTBase = Img("base", cv, 596, 0, 1280, 1280).rectTransform;
		c.rectTWaku = Img("waku", cv, 0, 0, 480, 1280).rectTransform;
		c.rectTBtnSetting = Img("setting", cv, 40, 1140, 120, 120).rectTransform;
		c.rectTBtnSetting2 = Img("setting2", cv, 1800, 1140, 120, 120).rectTransform;
		// The three play buttons are kept twice, as Image for their sprites and as RectTransform
		// below. They step down by 140 in y, which is their 120 height plus a 20 gap.
		c.play1Sp = Img("playGame1", cv, 1640, 40, 260, 120);
		c.play2Sp = Img("playGame2Kaitai", cv, 1640, 180, 260, 120);
		c.play3Sp = Img("playGame3Chaser", cv, 1640, 320, 260, 120);
		c.rectTBtnPlay1 = c.play1Sp.rectTransform;
		c.rectTBtnPlay2 = c.play2Sp.rectTransform;
		c.rectTBtnPlay3 = c.play3Sp.rectTransform;
		c.ImgEyeMark = Img("eyeMark", cv, 0, 0, 160, 160);
		c.rectTEyeMark = c.ImgEyeMark.rectTransform;
		c.spEyeMark = Sps(5);

		c.cnvMenu = Cnv("CanvasMenu");
		// Only the all-clear image is stored, because it is the one whose sprite the controller
		// swaps, from spAllClearJ or spAllClearE. The back and back-to-title buttons exist only as
		// objects.
		c.imgAllClear = Img("menu_btn02_allclear", c.cnvMenu.gameObject, 760, 640, 400, 160);
		Img("menu_btn01_back", c.cnvMenu.gameObject, 760, 440, 400, 160);
		Img("menu_btn03_backtitle", c.cnvMenu.gameObject, 760, 240, 400, 160);
		c.spAllClearJ = Sps(2);
		c.spAllClearE = Sps(2);

		// Each count sets how many sprites that category's array holds; for example, PanelsEtc has
		// 9 and PanelsTower has 3.
		c.PanelsRoad = Sps(4);
		c.PanelsHouse1 = Sps(6);
		c.PanelsHouse2 = Sps(6);
		c.PanelsHouse3 = Sps(3);
		c.PanelsHouse4 = Sps(3);
		c.PanelsBuild1 = Sps(3);
		c.PanelsBuild2 = Sps(3);
		c.PanelsBuild3 = Sps(3);
		c.PanelsEtc = Sps(9);
		c.PanelsShop = Sps(6);
		c.PanelsTower = Sps(3);
		c.PanelsTree = Sps(3);

		// the panel: a 212x212 tile with its base, bubble and caption, icon and touch area
		RectTransform root = Rect("panel", templates, 0, 0, 212, 212);
		var p = root.gameObject.AddComponent<panel>();
		p.rectT = root;
		// The base image sits on the root itself, so it covers the full 212×212 tile.
		p.imgBase = root.gameObject.AddComponent<Image>();
		p.imgFuki = Img("fuki", root.gameObject, 0, 180, 212, 90);
		p.rectTfuki = p.imgFuki.rectTransform;
		// The caption is inset 10 on each side of its 212×90 bubble: 10 + 192 + 10 = 212 and 10 +
		// 70 + 10 = 90.
		p.txtFuki = Txt("txtFuki", p.imgFuki.gameObject, 10, 10, 192, 70);
		// The icon is inset 22 on each side: 22 + 168 + 22 = 212.
		p.imgIcon = Img("icon", root.gameObject, 22, 22, 168, 168);
		p.rectTIcon = p.imgIcon.rectTransform;
		p.rectTTouch = Rect("touch", root.gameObject, 0, 0, 212, 212);
		// The touch rect covers the whole tile, and its uguiTouch gets parPanel so that a touch
		// can reach the panel it belongs to.
		p.rectTTouch.gameObject.AddComponent<uguiTouch>().parPanel = p;
		c.prehabPanel = root.gameObject;

		var make = Obj("particle_buttunMake", templates);
		make.AddComponent<ParticleSystem>();
		// This particle ends after 1 second; the town's destroy particle in the play scenes uses
		// 2.
		make.AddComponent<particle_destroy>().endTime = 1f;
		c.particle_buttunMake = make;
	}
}
