/*
 * Drives the chick-chase scene through its opening, chick movement, net catches and ending, timing
 * everything in frames read as 60 a second. Chicks come from controller04's list, and their
 * private Status is 0 while waiting and 20 once landed. Until steps one frame at a time up to a
 * limit and fails if its condition never holds. Follow moves the player onto a chick on every
 * frame so the net can reach it. Positions are compared as strings, so they only have to match to
 * the rounding that Vector3.ToString uses.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ChickChaseTests
{
	static controller04 Con => Host.Player.GetComponent<controller04>();

	static hiyoko[] Chicks => Con.csHiyokos;

	static int Status(hiyoko h) => Game.Field<int>(h, "Status");

	static void FromTitle()
	{
		Game.Boot();
		Game.Run("frames 130", "click ButtonStart_Chaser", "frames 40");
		Assert.Equal("scene04", StandInEngine.SceneName);
	}

	static void SkipOpening()
	{
		// The first touch ends the camera sweep; the second, 60 frames later, lands every chick at
		// once.
		Game.Run("down 960 640", "up 960 640", "frames 60", "down 960 640", "up 960 640", "frames 5");
		Assert.Equal("Remaining the Chicks : 10", Con.GUI_txt.text);
	}

	[Fact]
	public void OpeningReleasesTenChicks()
	{
		FromTitle();
		var con = Con;
		var kago = con.csKago;
		var car = con.hikinigeCar;
		Assert.False(car.activeSelf);
		Game.Frames(60 * 12);	// the sweep
		Assert.False(car.activeSelf);
		Until(() => car.activeSelf, 120);	// the camera settles
		Vector3 c0 = car.transform.position;
		Game.Frames(60);
		Assert.True(car.transform.position.x > c0.x);	// rushes in
		Until(() => Game.Field<int>(con, "isOpening") == 3, 180);	// hits the cage, which shakes
		Game.Frames(10);
		Assert.NotEqual(new Vector3(0, 0, 10).ToString(), kago.transform.position.ToString());
		// At stage 4 the cage is back at its rest point (0, 0, 10).
		Until(() => Game.Field<int>(con, "isOpening") == 4, 120);
		Assert.Equal(new Vector3(0, 0, 10).ToString(), kago.transform.position.ToString());
		Game.Frames(37);	// opens in 0.6 s
		// The doors turn 90 degrees each way: the left one to 90, the right one to 270, which is
		// -90.
		Assert.Equal(90f, kago.kagoL.transform.localRotation.eulerAngles.z, 1);
		Assert.Equal(270f, kago.kagoR.transform.localRotation.eulerAngles.z, 1);
		Until(() => Status(Chicks[0]) != 0, 30);
		// Each later chick is still waiting 15 frames after the one before and leaves within 3
		// more, so the gap is 15 to 18 frames.
		for (int i = 1; i < Chicks.Length; i++)
		{
			Game.Frames(15);
			Assert.Equal(0, Status(Chicks[i]));
			Until(() => Status(Chicks[i]) != 0, 3);	// one every 0.28 s
		}
		Game.Frames(60 * 6);
		Assert.All(Chicks, h => Assert.Equal(20, Status(h)));
		Assert.All(Chicks, h => Assert.Equal(Vector3.one.ToString(), h.transform.localScale.ToString()));
		Game.Frames(10);
		// Ten frames on, the cage, the car and the opening markers have all been destroyed.
		Assert.True(kago == null && car == null && con.opCamPos == null && con.opHikiHitPos1 == null);
		Assert.Equal("Remaining the Chicks : 10", con.GUI_txt.text);
		Assert.True(con.asBgm.isPlaying && con.asBgm.loop);
		Assert.Same(con.opEndBgm, con.asBgm.clip);
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void TouchSkipsTheOpeningAndEveryChickLands()
	{
		Game.Boot();
		StandInEngine.Language = SystemLanguage.Japanese;
		Game.Run("frames 130", "click ButtonStart_Chaser", "frames 40", "down 960 640", "up 960 640", "frames 60");
		Assert.All(Chicks, h => Assert.Equal(0, Status(h)));
		// The second touch puts every chick on the ground at height 0 within 3 frames.
		Game.Run("down 960 640", "up 960 640", "frames 3");
		Assert.All(Chicks, h => Assert.Equal(20, Status(h)));
		Assert.All(Chicks, h => Assert.Equal(0f, h.transform.position.y, 1));
		Assert.Equal("ひよこ のこり 10", Con.GUI_txt.text);
		Assert.True(Con.csKago == null);
	}

	[Fact]
	public void ChicksWalkTheTownAndJumpWhenACarTouchesThem()
	{
		FromTitle();
		SkipOpening();
		var start = Chicks.Select(h => h.transform.position).ToArray();
		// 3600 frames, checked every 30, during which each chick stays within ±52 of the centre.
		for (int k = 0; k < 120; k++)
		{
			Game.Frames(30);
			foreach (var h in Chicks)
				Assert.True(System.MathF.Abs(h.transform.position.x) < 52 && System.MathF.Abs(h.transform.position.z) < 52, "left the town " + h.transform.position);
		}
		Assert.All(Chicks.Select((h, i) => Vector3.Distance(h.transform.position, start[i])), d => Assert.True(d > 1f));
		// Each chick's particles emit exactly when it is more than 10 units from the player.
		foreach (var h in Chicks)
			Assert.Equal(Vector3.Distance(h.transform.position, Host.Player.transform.position) > 10f, h.particle.enableEmission);

		// one walking along x just short of the road line z = 10 keeps its heading
		var walker = Chicks.Skip(1).First(h => Game.Field<int>(h, "vec0123") % 2 == 1);
		// Snaps x to the middle of its 10-unit cell, so 23.4 becomes 25, and sets z to 9.5, half a
		// unit short of the line.
		walker.transform.position = new Vector3(Mathf.FloorToInt(walker.transform.position.x / 10f) * 10 + 5, 0, 9.5f);
		Game.Frames(1);
		float heading = walker.transform.rotation.eulerAngles.y;
		for (int k = 0; k < 30; k++)
		{
			Game.Frames(1);
			Assert.Equal(heading, walker.transform.rotation.eulerAngles.y);
		}

		var chick = Chicks[0];
		chick.transform.position = new Vector3(0.3f, 0, 10.3f);	// on a crossing, well inside the lanes
		Game.Frames(1);
		var car = Game.Named("Car(Clone)").Concat(Game.Named("Truck(Clone)")).First();
		// The car's collider is passed straight to the chick's trigger handler.
		chick.gameObject.SendMessage("OnTriggerEnter", car.GetComponent<BoxCollider>());
		float yaw = chick.transform.rotation.eulerAngles.y;
		Game.Frames(5);
		// 5 frames at 1080 degrees a second is 1080 / 60 × 5 = 90 degrees.
		Assert.Equal(90f, System.MathF.Abs(Mathf.DeltaAngle(yaw, chick.transform.rotation.eulerAngles.y)), 0);	// spins at 1080 degrees a second
		Game.Frames(25);
		Assert.True(chick.transform.position.y > 0.3f);
		Game.Frames(100);
		Assert.Equal(0f, chick.transform.position.y, 1);
	}

	static void Until(System.Func<bool> done, int frames)
	{
		// A condition that already holds takes no frames.
		for (int i = 0; i < frames && !done(); i++) Game.Frames(1);
		Assert.True(done());
	}

	/// <summary>Keeps the car on the chick for n frames, as a driver following it would.</summary>
	static void Follow(hiyoko h, int n)
	{
		for (int i = 0; i < n; i++)
		{
			Host.Player.transform.position = new Vector3(h.transform.position.x, 0, h.transform.position.z);
			Game.Frames(1);
		}
	}

	[Fact]
	public void NetCatchesAChickThatStaysClose()
	{
		FromTitle();
		SkipOpening();
		var ami = Game.Find<amiSwing>();
		var chick = Chicks[3];
		// The other chicks move 30 units along z, so only this one is near the car.
		foreach (var h in Chicks) if (h != chick) h.transform.position += new Vector3(0, 0, 30);	// the others far off
		Follow(chick, 20);
		Assert.NotEqual(0, Game.Field<int>(ami, "Status"));	// the net swings
		Follow(chick, 40);
		Assert.True(chick.isCatchOk());
		// A caught chick becomes a child of the player.
		Assert.Same(Host.Player.transform, chick.transform.parent);
		Assert.Equal("Remaining the Chicks : 9", Con.GUI_txt.text);
		Assert.True(Con.parHiyokoGet.isPlaying);
		Game.Frames(10);
		Assert.NotEqual(0f, Con.GUI_txt.transform.localRotation.eulerAngles.z, 1);

		// one that gets away before the swing ends is not caught
		var other = Chicks[5];
		Game.Frames(60);
		// Ten frames of following start a swing; the car is then put (5, 0, 5) away, about 7
		// units, before the swing ends.
		Follow(other, 10);
		Host.Player.transform.position = other.transform.position + new Vector3(5, 0, 5);
		Game.Frames(60);
		Assert.False(other.isCatchOk());
		Assert.Equal("Remaining the Chicks : 9", Con.GUI_txt.text);
	}

	[Fact]
	public void LastCatchEndsTheGame()
	{
		FromTitle();
		SkipOpening();
		// At most 30 rounds of 60 frames, each one following the first chick not yet caught.
		for (int n = 0; n < 30 && Chicks.Any(h => !h.isCatchOk()); n++) Follow(Chicks.First(h => !h.isCatchOk()), 60);
		Assert.All(Chicks, h => Assert.True(h.isCatchOk()));
		Assert.Equal("Remaining the Chicks : 0", Con.GUI_txt.text);
		// The end title appears between 180 and 240 frames after the last catch.
		Game.Frames(60 * 3);
		Assert.False(Con.GUI_endTitleImage.gameObject.activeSelf);
		Game.Frames(60);
		Assert.True(Con.GUI_endTitleImage.gameObject.activeSelf && Con.GUI_endTitleBtn.gameObject.activeSelf);
		Assert.False(Con.GUI_Lever.gameObject.activeSelf || Con.GUI_Eye_Img.gameObject.activeSelf || Con.GUI_txt.gameObject.activeSelf);
		// After the end, a touch no longer shows the handle.
		Game.Run("down 960 640", "frames 2");
		Assert.False(Con.GUI_Handle.gameObject.activeSelf);
		Game.Run("up 960 640", "click ButtonBack", "frames 40");
		Assert.Equal("scene00Title", StandInEngine.SceneName);
	}

	[Fact]
	public void TownReactsButChicksAreNotHit()
	{
		Layout.Load("scene04", Layout.Roads(), Layout.Lots((3, 3, 1000)));
		var body = Host.Player.GetComponent<Rigidbody>();
		// Touching a chick leaves the car still; touching the house bounces it at 5 units a
		// second.
		Game.Run("hit hiyoko");
		Assert.Equal(Vector3.zero.ToString(), body.velocity.ToString());
		var house = Game.Named("House 01")[0];
		Game.Run("hit House");
		Assert.Equal(5f, body.velocity.magnitude, 1);
		Game.Frames(20);
		Assert.NotEqual(1f, house.transform.localScale.y);
		// Four more hits make five, after which the house is gone within 9 s.
		for (int i = 0; i < 4; i++) Game.Run("hit House");
		Game.Frames(60 * 9);
		Assert.True(house == null);
	}
}
