/*
 * Checks the free-drive scene: the random or stored town on its grid, the traffic, steering with a
 * touch handle, and the camera views. Roads stand at -30 + 10i on each axis for cells 0 to 6, and
 * lots sit between them at -35 + 10i for cells 0 to 7. Layout.Roads takes (i, j, kind, turn) and
 * Layout.Lots takes (i, j, code). Tests enter from the title through ButtonStart_Play1 and skip
 * the opening before anything moves.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FreeDriveTests
{
	static void FromTitle()
	{
		Game.Boot();
		Game.Run("frames 130", "click ButtonStart_Play1", "frames 40");
		Assert.Equal("scene01", StandInEngine.SceneName);
	}

	/// <summary>Skips the opening with a touch and waits for the camera to settle.</summary>
	static void SkipOpening()
	{
		Game.Run("down 960 640", "up 960 640", "frames 60");
	}

	static GameObject Player => Host.Player;

	[Fact]
	public void RandomTownFillsTheGrid()
	{
		FromTitle();
		var roads = Game.Named("road ");
		// A random town has 49 roads, one for each cell of the 7 × 7 grid, each with its own lamp.
		Assert.Equal(49, roads.Length);
		Assert.Equal(49, Game.Named("Lamp").Length);
		// Buildings are the Town's children that are not lamps (tag hitobj_gaitou), roads or
		// bases.
		var buildings = StandInEngine.Live().Where(g => g.transform.parent != null && g.transform.parent.gameObject.name == "Town" && g.tag != "hitobj_gaitou" && !g.name.StartsWith("road") && !g.name.StartsWith("base")).ToArray();
		Assert.True(buildings.Length >= 48 && buildings.Length <= 64, "buildings " + buildings.Length + " of " + string.Join(",", buildings.Select(b => b.name)));
		Assert.Equal(buildings.Length, Game.Named("base ").Length);
		foreach (var b in buildings)
		{
			Vector3 p = b.transform.position;
			// Each one sits at -35 + 10n on both axes.
			Assert.Equal(0f, (p.x + 35f) % 10f, 3);
			Assert.Equal(0f, (p.z + 35f) % 10f, 3);
		}
		foreach (var r in roads) Assert.Equal(0f, (r.transform.position.x + 30f) % 10f, 3);
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void StoredTownIsBuiltExactly()
	{
		// Road kind 1 is a curve and kind 3 a crossing, and the last value turns a road 90 degrees
		// per step (2 gives 180, 1 gives 90). Lot (4, 5) lands at x = -35 + 40 = 5, z = -35 + 50 =
		// 15.
		Layout.Load("scene01", Layout.Roads((2, 3, 1, 2), (6, 0, 3, 1)), Layout.Lots((4, 5, 8005), (0, 7, 10002), (7, 0, 1000)));
		var roads = Game.Named("road ");
		Assert.Equal(2, roads.Length);
		var curve = roads.Single(r => r.name.StartsWith("road curve"));
		Assert.Equal(new Vector3(-10f, 0.02f, 0f).ToString(), curve.transform.position.ToString());
		Assert.Equal(180f, curve.transform.rotation.eulerAngles.y, 2);
		var cross = roads.Single(r => r.name.StartsWith("road cross"));
		Assert.Equal(new Vector3(30f, 0.02f, -30f).ToString(), cross.transform.position.ToString());
		Assert.Equal(90f, cross.transform.rotation.eulerAngles.y, 2);
		Assert.Equal(new Vector3(5f, 0f, 15f).ToString(), Game.Named("Moai")[0].transform.position.ToString());
		Assert.Equal(new Vector3(-35f, 0f, 35f).ToString(), Game.Named("Tower 03")[0].transform.position.ToString());
		Assert.Equal(new Vector3(35f, 0f, -35f).ToString(), Game.Named("House 01")[0].transform.position.ToString());
		Assert.Equal(3, Game.Named("base ").Length);
	}

	/// <summary>
	/// The nearest road cell: x = 12.4 gives 42.4 / 10 rounded, which is 4, whose road line is at x
	/// = 10.
	/// </summary>
	static (int i, int j) Cell(Vector3 p) => ((int)System.MathF.Round((p.x + 30f) / 10f), (int)System.MathF.Round((p.z + 30f) / 10f));

	[Fact]
	public void TrafficKeepsToTheRoads()
	{
		FromTitle();
		var cars = Game.Named("Car(Clone)").Concat(Game.Named("Truck(Clone)")).ToArray();
		Assert.Equal(49, cars.Length);
		var start = cars.Select(c => c.transform.position).ToArray();
		// Traffic stands still for the 300 frames of the opening.
		Game.Frames(300);
		Assert.Equal(start, cars.Select(c => c.transform.position).ToArray());
		SkipOpening();
		for (int k = 0; k < 180; k++)
		{
			Game.Frames(10);
			foreach (var c in cars)
			{
				Vector3 p = c.transform.position;
				var (i, j) = Cell(p);
				Assert.InRange(i, 0, 6);
				Assert.InRange(j, 0, 6);
				// The distance to the nearest road line on each axis; a car must be within 2.5 of
				// one of them.
				float dx = System.MathF.Abs(p.x - (-30 + 10 * i)), dz = System.MathF.Abs(p.z - (-30 + 10 * j));
				Assert.True(System.MathF.Min(dx, dz) <= 2.5f, c.name + " off the road at " + p);
			}
		}
		Assert.All(cars.Select((c, n) => Vector3.Distance(c.transform.position, start[n])), d => Assert.True(d > 0.5f));
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void DeadEndRoadMakesTheCarTurnBack()
	{
		// a lone straight road: both ends lead nowhere
		Layout.Load("scene01", Layout.Roads((3, 3, 0, 0)), Layout.Lots());
		var car = Game.Named("Car(Clone)").Concat(Game.Named("Truck(Clone)")).Single();
		SkipOpening();
		float minX = float.MaxValue, maxX = float.MinValue;
		for (int k = 0; k < 120; k++)
		{
			Game.Frames(10);
			Vector3 p = car.transform.position;
			// The lone road spans its cell from x = -5 to 5, and the car keeps within 1.5 of its
			// line.
			Assert.InRange(p.x, -5f, 5f);
			Assert.InRange(p.z, -1.5f, 1.5f);
			minX = System.MathF.Min(minX, p.x);
			maxX = System.MathF.Max(maxX, p.x);
		}
		Assert.True(minX < -3.5f && maxX > 3.5f, "the car drove both ways: " + minX + " " + maxX);
	}

	[Fact]
	public void SteeringTurnsAndDrivesTheCar()
	{
		FromTitle();
		var con = Player.GetComponent<controller>();
		SkipOpening();
		Assert.True(Player.GetComponent<carCtrler>().isUpdateOk);
		Game.Run("down 700 500", "frames 2");
		// The handle appears where the touch lands.
		Assert.True(con.GUI_Handle.gameObject.activeSelf);
		Assert.Equal(new Vector2(700, 500).ToString(), con.GUI_Handle.anchoredPosition.ToString());
		// A 300 px drag to the right, held for 120 frames.
		Game.Run("drag 1000 500", "frames 120");
		Vector3 p = Player.transform.position;
		float yaw = Player.transform.rotation.eulerAngles.y;
		Assert.InRange(yaw, 5f, 180f);	// turned right
		Assert.True(p.z > 0.3f, "moved forward " + p);
		Game.Run("up 1000 500");
		Assert.False(con.GUI_Handle.gameObject.activeSelf);

		// reverse: dragging left backs the car while it turns the other way
		Game.Run("frames 240", "click LeverChange", "down 1000 500", "drag 700 500");
		Vector3 before = Player.transform.position;
		// The backward direction is taken before the move; the horizontal part of the move must
		// run along it by more than 0.2.
		Vector3 back = -Player.transform.forward;
		Game.Frames(240);
		Vector3 moved = Player.transform.position - before;
		Assert.True(moved.x * back.x + moved.z * back.z > 0.2f, "backed " + moved);
		Assert.True(Player.transform.rotation.eulerAngles.y > yaw, "backing with a left drag turns right");

		// handle display type 2 shows no handle
		Game.Boot();
		PlayerPrefs.SetInt("TERU36HST", 2);
		Game.Run("frames 130", "click ButtonStart_Play1", "frames 40");
		SkipOpening();
		Game.Run("down 700 500", "frames 2");
		Assert.False(Host.Player.GetComponent<controller>().GUI_Handle.gameObject.activeSelf);
	}

	[Fact]
	public void CameraStepsThroughFourViews()
	{
		FromTitle();
		SkipOpening();
		var cam = Game.Find<Camera>().transform;
		// The order in which the four clicks step through the views; the last is the starting
		// view, so four clicks come full circle.
		Vector3[] views = { new Vector3(0, 1, 0), new Vector3(0, 5, -15), new Vector3(0, 30, 0), new Vector3(0, 2, -5) };
		foreach (var v in views)
		{
			Game.Run("click ChangeCamera", "frames 120");
			Assert.Equal(v.ToString(), cam.localPosition.ToString());
		}
		// Back at the starting view, the camera is turned 12.5 degrees about x.
		Assert.Equal(12.5f, cam.localRotation.eulerAngles.x, 1);
	}
}
