/*
 * Drives the town maker scene through pointer, click and frame commands, then checks panel fields
 * and controller02 parts. Every test boots a run and waits before acting so the supply column has
 * filled. Most tests enter the maker through Open; the layout tests preload PlayerPrefs through
 * Layout.Load instead. Panels are looked up again from the live objects on each access, so a
 * reference taken earlier compares equal to null once the engine destroys it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MakerTests
{
	static controller02 Con => Game.Find<controller02>();

	static panel[] Panels => StandInEngine.Live().Select(g => g.GetComponent<panel>()).Where(p => p != null).ToArray();

	/// <summary>
	/// Only panels still in the supply, neither placed nor flying off, sorted by target height so
	/// that index 0 is the bottom slot at y = 0.
	/// </summary>
	static panel[] Column => Panels.Where(p => !p.isSetting && !p.isDustShoot).OrderBy(p => p.targetPos.y).ToArray();

	/// <summary>
	/// Waits for the title, presses the make button and waits out the fade; the scene check stops a
	/// test early if the maker never opened.
	/// </summary>
	static void Open()
	{
		Game.Boot();
		Game.Run("frames 130", "click ButtonStart_Make", "frames 40");
		Assert.Equal("scene02", StandInEngine.SceneName);
	}

	/// <summary>Screen point at the middle of a column panel's touch area.</summary>
	static string At(panel p) => (p.rectT.anchoredPosition.x + 60) + " " + (p.rectT.anchoredPosition.y + 60);

	/// <summary>Drags a panel from where it is to the screen point (x, y) and lets go.</summary>
	static void DragTo(panel p, float x, float y) => Game.Run("down " + At(p), "drag " + x + " " + y, "up " + x + " " + y);

	/// <summary>Centre of road cell (i, j) or building cell (i, j) on the screen.</summary>
	static string RoadCell(int i, int j) => (676 + 160 * i + 80) + " " + (80 + 160 * j + 80);

	[Fact]
	public void SupplyDropsSixPanels()
	{
		Open();
		Game.Frames(1);
		// The supply adds panels one at a time: one after the first frame, two within 18 more, and
		// six once 300 frames have passed.
		Assert.Single(Panels);
		Game.Frames(18);
		Assert.Equal(2, Panels.Length);
		Game.Frames(300);
		var col = Column;
		Assert.Equal(6, col.Length);
		Assert.True(col[0].isRoadIcon && col[1].isRoadIcon);
		// Slots are 212 apart at x = 240, so slot 5 sits at (240, 1060).
		for (int i = 0; i < 6; i++) Assert.Equal(new Vector2(240, 212 * i).ToString(), col[i].rectT.anchoredPosition.ToString());
		panel second = col[1];
		DragTo(col[0], 1076, 640);
		Game.Frames(300);
		Assert.Equal(6, Column.Length);
		// Placing the bottom panel lets the rest fall one slot, so the former second panel now
		// holds slot 0 and the column is back to six.
		Assert.Same(second, Column[0]);
		Assert.Equal(new Vector2(240, 0).ToString(), second.rectT.anchoredPosition.ToString());
	}

	[Fact]
	public void PanelsSnapToFreeCellsOfTheirBoard()
	{
		Open();
		Game.Frames(300);
		panel road = Column[0];
		Assert.False(Con.rectTBtnPlay1.gameObject.activeSelf);
		// Point 1076, 640 is the centre of road cell (2, 3), by RoadCell's 676 + 160*2 + 80 and 80
		// + 160*3 + 80; while the panel is held, the eye mark follows the pointer with the panel's
		// sprite and turn.
		Game.Run("down " + At(road), "drag 1076 640");
		Assert.True(Con.rectTEyeMark.gameObject.activeSelf);
		Assert.Equal(new Vector2(1076, 640).ToString(), Con.rectTEyeMark.anchoredPosition.ToString());
		Assert.Same(Con.spEyeMark[road.iconNo2 + 1], Con.ImgEyeMark.sprite);
		Assert.Equal(road.rectTIcon.rotation.eulerAngles.z, Con.rectTEyeMark.rotation.eulerAngles.z, 2);
		Game.Run("up 1076 640", "frames 200");
		Assert.False(Con.rectTEyeMark.gameObject.activeSelf);
		Assert.True(road.isSetting);
		Assert.Equal((2, 3), (road.setNoX, road.setNoY));
		// The panel snaps to (970, 534), 106 short of the drop point on each axis. Placing a road
		// shows the first and third play buttons but not the second.
		Assert.Equal(new Vector2(970, 534).ToString(), road.rectT.anchoredPosition.ToString());
		Assert.True(Con.rectTBtnPlay1.gameObject.activeSelf && Con.rectTBtnPlay3.gameObject.activeSelf);
		Assert.False(Con.rectTBtnPlay2.gameObject.activeSelf);

		// the same road cell is taken: the next road goes back to the column
		panel road2 = Column.First(p => p.isRoadIcon);
		DragTo(road2, 1076, 640);
		Game.Frames(200);
		Assert.False(road2.isSetting);
		Assert.Equal(240f, road2.rectT.anchoredPosition.x, 1);
		// a drop beside the board, or above it, is refused too
		DragTo(road2, 640, 640);
		DragTo(road2, 1076, 1250);
		Game.Frames(200);
		Assert.False(road2.isSetting);

		// a building on the 8x8 board; the road board's cell does not block it
		panel house = Column.First(p => !p.isRoadIcon);
		DragTo(house, 1316, 880);
		Game.Frames(200);
		Assert.True(house.isSetting);
		Assert.Equal((4, 5), (house.setNoX, house.setNoY));
		// Only a placed building enables the second play button, whose sprite reaches full alpha
		// within 200 more frames.
		Assert.True(Con.rectTBtnPlay2.gameObject.activeSelf);
		Game.Frames(200);
		Assert.Equal(1f, Con.play2Sp.color.a);
	}

	[Fact]
	public void TappingTurnsARoadOrShowsTheNextVariant()
	{
		Open();
		Game.Frames(300);
		panel road = Column[0];
		int n = road.rotateNum;
		for (int k = 1; k <= 4; k++)
		{
			Game.Run("down " + At(road), "up " + At(road));
			// rotateNum wraps mod 4 and the icon turns 90 degrees per step: from 0, one tap gives
			// 1 with z = 270, and four taps give 0 with z = 0.
			Assert.Equal((n + k) % 4, road.rotateNum);
			Assert.Equal((360 - 90 * ((n + k) % 4)) % 360, road.rectTIcon.rotation.eulerAngles.z, 1);
		}
		panel b = Column.First(p => !p.isRoadIcon);
		// Variant counts per building kind, indexed by iconNo1. A tap steps iconNo2 mod that count
		// and keeps the kind, so len taps bring the caption back and one more changes it.
		int kind = b.iconNo1, n2 = b.iconNo2, len = new[] { 4, 6, 6, 3, 3, 3, 3, 3, 9, 6, 3, 3 }[kind];
		string first = b.txtFuki.text;
		for (int k = 1; k <= len; k++)
		{
			Game.Run("down " + At(b), "up " + At(b));
			Assert.Equal(kind, b.iconNo1);
			Assert.Equal((n2 + k) % len, b.iconNo2);
		}
		Assert.Equal(first, b.txtFuki.text);
		Game.Run("down " + At(b), "up " + At(b));
		Assert.NotEqual(first, b.txtFuki.text);
	}

	[Fact]
	public void HouseCaptionsStepThroughTheirVariants()
	{
		// Code 1004 at cell (0, 0) is kind 1, variant 4. Captions number variants from 01, so it
		// reads House 05, and kind 1 has six variants, so two taps wrap it to code 1000.
		Layout.Load("scene02", Layout.Roads(), Layout.Lots((0, 0, 1004)));
		Game.Frames(300);
		panel house = Panels.Single(p => p.isSetting);
		Assert.Equal("House 05", house.txtFuki.text);
		Game.Run("down 640 40", "up 640 40");
		Assert.Equal("House 06", house.txtFuki.text);
		Game.Run("down 640 40", "up 640 40");
		Assert.Equal("House 01", house.txtFuki.text);
		Assert.Equal(1000, house.iconNo1 * 1000 + house.iconNo2);
	}

	[Fact]
	public void PanelsPushedToAnEdgeFlyOff()
	{
		Open();
		Game.Frames(300);
		panel left = Column[0], right = Column[1];
		// A drag to the left edge marks the panel as flying while it is still held; the right-edge
		// panel is checked after release.
		Game.Run("down " + At(left), "drag 50 100");
		Assert.True(left.isDustShoot);
		Game.Run("up 50 100", "down " + At(right), "drag 1850 300", "up 1850 300");
		Assert.True(right.isDustShoot);
		Game.Frames(60);
		Assert.True(left.rectT.anchoredPosition.x < -100f);
		Assert.True(right.rectT.anchoredPosition.x > 1800f);
		Game.Frames(120);
		Assert.True(left == null && right == null);
		Assert.Equal(6, Column.Length);
	}

	[Fact]
	public void MenuClearsAfterAskingOnce()
	{
		Open();
		Game.Frames(300);
		DragTo(Column[0], 1076, 640);
		DragTo(Column.First(p => !p.isRoadIcon), 1316, 880);
		Assert.False(Con.cnvMenu.gameObject.activeSelf);
		Game.Run("click setting");
		Assert.True(Con.cnvMenu.gameObject.activeSelf);
		// The first all-clear press only swaps in the asking image. Closing the menu resets it, so
		// after reopening one press still leaves both panels and a second press clears them.
		Game.Run("click menu_btn02_allclear");
		Assert.Same(Con.spAllClearE[1], Con.imgAllClear.sprite);
		Game.Run("click menu_btn01_back");
		Assert.False(Con.cnvMenu.gameObject.activeSelf);
		Assert.Same(Con.spAllClearE[0], Con.imgAllClear.sprite);
		Game.Run("click setting", "click menu_btn02_allclear", "frames 1");
		Assert.Equal(2, Panels.Count(p => p.isSetting));
		Game.Run("click menu_btn02_allclear", "frames 1");
		Assert.Equal(0, Panels.Count(p => p.isSetting));
		Game.Run("click menu_btn03_backtitle", "frames 40");
		Assert.Equal("scene00Title", StandInEngine.SceneName);
	}

	[Theory]
	[InlineData("playGame1", "scene01")]
	[InlineData("playGame2Kaitai", "scene03")]
	[InlineData("playGame3Chaser", "scene04")]
	public void PlayStoresTheLayoutAndComesBack(string button, string scene)
	{
		Open();
		Game.Frames(300);
		panel road = Column[0];
		DragTo(road, 1076, 640);
		panel house = Column.First(p => !p.isRoadIcon);
		int code = house.iconNo1 * 1000 + house.iconNo2;
		DragTo(house, 1316, 880);
		Game.Run("frames 60", "click " + button, "frames 40");
		Assert.Equal(scene, StandInEngine.SceneName);
		Assert.Equal(1, PlayerPrefs.GetInt("TYPE", -1));
		// Each stored string ends with a comma, so Split yields one trailing empty item, which the
		// counts skip.
		string[] r = PlayerPrefs.GetString("RDATA", "").Split(','), o = PlayerPrefs.GetString("ODATA", "").Split(',');
		Assert.Equal(49, r.Count(s => s.Length > 0));
		Assert.Equal(64, o.Count(s => s.Length > 0));
		// Road (2, 3) is at index 3*7 + 2 = 23 as type*1000 + turn, and the building (4, 5) is at
		// 5*8 + 4 = 44. Every other cell holds -1, 48 + 63 in all.
		Assert.Equal((road.iconNo2 * 1000 + road.rotateNum).ToString(), r[3 * 7 + 2]);
		Assert.Equal(code.ToString(), o[5 * 8 + 4]);
		Assert.Equal(48 + 63, r.Count(s => s == "-1") + o.Count(s => s == "-1"));
		// The play scene builds exactly one object whose name starts with the road prefix, placed
		// at world (-10, 0.02, 0) for that cell.
		Assert.Single(Game.Named("road "));
		Assert.Equal(new Vector3(-10, 0.02f, 0).ToString(), Game.Named("road ")[0].transform.position.ToString());

		// leaving the mode comes back to the maker, which shows the stored panels again
		Game.Run("frames 60", "click ButtonBack", "frames 40");
		Assert.Equal("scene02", StandInEngine.SceneName);
		Game.Frames(2);
		// Sorting on isRoadIcon puts the building first.
		var set = Panels.Where(p => p.isSetting).OrderBy(p => p.isRoadIcon).ToArray();
		Assert.Equal(2, set.Length);
		Assert.Equal((4, 5, code), (set[0].setNoX, set[0].setNoY, set[0].iconNo1 * 1000 + set[0].iconNo2));
		Assert.Equal((2, 3, road.rotateNum), (set[1].setNoX, set[1].setNoY, set[1].rotateNum));
	}
}
