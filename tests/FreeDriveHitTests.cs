/*
 * Checks how each kind of object in the free-drive scene reacts when the player's car hits it.
 * Each test builds a fixed town with Layout.Load and issues hit commands that name the target by
 * the start of its name. It then reads the player's Rigidbody, the target's transform and
 * collider, and objects found by name. A disabled BoxCollider marks a building that has been
 * knocked down; it then shrinks flat and is destroyed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FreeDriveHitTests
{
	static Rigidbody Body => Host.Player.GetComponent<Rigidbody>();

	[Fact]
	public void HouseBouncesThenFallsAtItsFifthHit()
	{
		Layout.Load("scene01", Layout.Roads(), Layout.Lots((3, 3, 1000)));
		var house = Game.Named("House 01")[0];
		Game.Run("hit House");
		Assert.Equal(5f, Body.velocity.magnitude, 2);	// the car bounces away
		Vector3 away = Host.Player.transform.position - house.transform.position;
		// The horizontal dot product of the velocity with the house-to-car vector is positive, so
		// the car moves away.
		Assert.True(Body.velocity.x * away.x + Body.velocity.z * away.z > 0);
		Game.Frames(30);
		Assert.NotEqual(1f, house.transform.localScale.y);
		// The squash has ended within 230 frames of the hit.
		Game.Frames(200);
		Assert.Equal(1f, house.transform.localScale.y);
		// Hits two to four leave the collider on; the fifth turns it off.
		Game.Run("hit House", "hit House", "hit House");
		Assert.True(house.GetComponent<BoxCollider>().enabled);
		Game.Run("hit House");
		Assert.False(house.GetComponent<BoxCollider>().enabled);
		Assert.Single(Game.Named("particle_destroObj"));
		// Seven seconds on, the house is flat but still there; it is destroyed within the next 90
		// frames.
		Game.Frames(60 * 7);
		Assert.True(house != null);
		Assert.True(house.transform.localScale.y <= 0.02f);
		Game.Frames(90);
		Assert.True(house == null);
		Game.Run("hit House");	// nothing left to hit
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Theory]
	[InlineData(9003, "School", 6)]
	[InlineData(8003, "Church", 10)]
	[InlineData(10002, "Tower 03", 10)]
	[InlineData(-1, "Lamp", 3)]
	public void EachKindFallsAtItsOwnHit(int code, string name, int hits)
	{
		// Code -1 loads no lots; the Lamp comes with the crossing road at (3, 3).
		Layout.Load("scene01", Layout.Roads((3, 3, 3, 0)), code < 0 ? Layout.Lots() : Layout.Lots((3, 3, code)));
		var g = Game.Named(name)[0];
		// hits - 1 hits leave the collider on, and the last one turns it off.
		for (int i = 1; i < hits; i++) Game.Run("hit " + name);
		Assert.True(g.GetComponent<BoxCollider>().enabled);
		Game.Run("hit " + name);
		Assert.False(g.GetComponent<BoxCollider>().enabled);
		Game.Frames(60 * 9);
		Assert.True(g == null);
	}

	[Fact]
	public void SpinnersSpinFastForThreeSeconds()
	{
		Layout.Load("scene01", Layout.Roads(), Layout.Lots((3, 3, 8005), (4, 4, 8006), (3, 4, 8007)));
		var moai = Game.Named("Moai")[0];
		var kago = Game.Named("Ferris wheel")[0].transform.FindChild("kago01");
		var wing = Game.Named("Windmill")[0].transform.FindChild("wing");
		Game.Frames(2);
		// The angle turned over 6 frames, taken as the shortest difference, so 350 to 10 counts as
		// 20.
		float Turn(System.Func<float> angle)
		{
			float a = angle();
			Game.Frames(6);
			return System.MathF.Abs(Mathf.DeltaAngle(a, angle()));
		}
		// The cabin's angle around the local point y = 4 in the wheel's y–z plane.
		float Kago() => System.MathF.Atan2(kago.localPosition.y - 4, kago.localPosition.z) * Mathf.Rad2Deg;
		// The sum of the wing's Euler angles, so a turn about any one axis shows up.
		float Wing() => wing.localRotation.eulerAngles.z + wing.localRotation.eulerAngles.x + wing.localRotation.eulerAngles.y;
		// The wheel already turns slowly before any hit; this is the baseline.
		float slowKago = Turn(Kago);
		Game.Run("hit Moai", "hit Ferris", "hit Windmill");
		Assert.True(Turn(() => moai.transform.rotation.eulerAngles.y) > 20f);
		Assert.True(Turn(Kago) > 10 * slowKago);
		Assert.True(Turn(Wing) > 15f);
		// After 200 more frames, more than three seconds, the fast spin has ended.
		Game.Frames(200);
		Assert.True(Turn(() => moai.transform.rotation.eulerAngles.y) <= 5f);
		Assert.True(Turn(Kago) < 2 * slowKago);
	}

	[Fact]
	public void PublicBuildingsSendACarAlongTheirRoute()
	{
		Layout.Load("scene01", Layout.Roads(), Layout.Lots((3, 3, 9000), (4, 4, 9001), (7, 7, 9005)));
		Game.Run("hit Hospital");
		var car = Game.Named("Car(Clone)").Single();
		var hospital = Game.Named("Hospital")[0].transform;
		Game.Run("hit Hospital");	// one run at a time
		Assert.Single(Game.Named("Car(Clone)"));
		Game.Frames(60);
		// The car leaves the hospital within 60 frames and is gone within 420.
		Assert.True(Vector3.Distance(car.transform.position, hospital.position) > 1f);
		Game.Frames(360);
		Assert.True(car == null);
		// Police sends its own car once the first run has ended.
		Game.Run("hit Police");
		Assert.Single(Game.Named("Car(Clone)"));
	}

	[Fact]
	public void TreeShakesFountainTogglesEarthDoesNothing()
	{
		Layout.Load("scene01", Layout.Roads(), Layout.Lots((3, 3, 11000), (4, 4, 8008)));
		var tree = Game.Named("Forest 01")[0];
		Game.Frames(2);
		Game.Run("hit Forest");
		Assert.True(tree.GetComponent<particle_tree>().par.isPlaying);
		Assert.True(tree.GetComponent<particle_tree>().par2.isPlaying);
		Game.Frames(20);
		Assert.NotEqual(0f, tree.transform.rotation.eulerAngles.x, 1);
		Game.Frames(200);
		Assert.Equal(0f, tree.transform.rotation.eulerAngles.x, 1);

		// Each hit on the fountain toggles its funsui child.
		var water = Game.Named("Fountain")[0].transform.FindChild("funsui").gameObject;
		Game.Run("hit Fountain");
		Assert.False(water.activeSelf);
		Game.Run("hit Fountain");
		Assert.True(water.activeSelf);

		Body.velocity = Vector3.zero;
		// Hitting the ground leaves the car's velocity alone.
		Game.Run("hit earth");
		Assert.Equal(Vector3.zero.ToString(), Body.velocity.ToString());
	}

	[Fact]
	public void TowerCarriesTheCarToItsTop()
	{
		Layout.Load("scene01", Layout.Roads(), Layout.Lots((3, 3, 10000)));
		Game.Run("hit Tower");
		// The tower takes over the car by making it kinematic.
		Assert.True(Body.isKinematic);
		Game.Frames(60 * 7);	// to the tower's foot at 1 unit/s
		Assert.Equal(0f, Host.Player.transform.position.y);
		// From the origin to (-5, 0, -5) is about 7.07 units, so after 7 s about 0.07 remain,
		// inside 0.01 to 0.2.
		Assert.InRange(Vector3.Distance(Host.Player.transform.position, new Vector3(-5, 0, -5)), 0.01f, 0.2f);
		Vector3 top = Vector3.zero;	// then up its height, and control comes back there
		// top keeps the last position while the car is still kinematic, which is where the climb
		// ends, 20 units up.
		for (int i = 0; i < 600 && Body.isKinematic; i++) { top = Host.Player.transform.position; Game.Frames(1); }
		Assert.False(Body.isKinematic);
		Assert.Equal(new Vector3(-5, 20, -5).ToString(), top.ToString());
	}

	[Fact]
	public void AnotherCarBounces()
	{
		Layout.Load("scene01", Layout.Roads((3, 3, 0, 0)), Layout.Lots());
		var car = Game.Named("Car(Clone)").Concat(Game.Named("Truck(Clone)")).Single();
		Vector3 scale = car.transform.localScale;
		// "Car" or "Tru", the start of its name.
		Game.Run("hit " + car.name.Substring(0, 3));
		Assert.Equal(5f, Body.velocity.magnitude, 1);
		Game.Frames(20);
		Assert.NotEqual(scale.y, car.transform.localScale.y);
	}

	[Fact]
	public void BackLeavesForTheTitle()
	{
		Game.Boot();
		Game.Run("frames 130", "click ButtonStart_Play1", "frames 90", "click ButtonBack", "frames 40");
		Assert.Equal("scene00Title", StandInEngine.SceneName);
		Game.Run("frames 90", "click ButtonStart_Play1", "frames 90", "key escape", "frames 40");
		Assert.Equal("scene00Title", StandInEngine.SceneName);
		// Escape also leads back to the title and does not quit the game.
		Assert.False(Host.Quit);
	}
}
