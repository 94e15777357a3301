/*
 * Checks the demolition scene, where controller03 shows how many buildings are left in GUI_txt.
 * Here a single hit breaks a building at once into objKaitai pieces that hold still, fall and are
 * then destroyed. Tests either play in from the title with a random town or build a given town
 * with Layout.Load from roads and lots given as grid cell and kind code. The last break brings up
 * the end title, and Back from there returns to scene02.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DemolitionTests
{
	static controller03 Con => Host.Player.GetComponent<controller03>();

	static void SkipOpening() => Game.Run("down 960 640", "up 960 640", "frames 60");

	[Fact]
	public void RandomTownCountsItsBuildings()
	{
		Game.Boot();
		Game.Run("frames 130", "click ButtonStart_Kaitai", "frames 40");
		Assert.Equal("scene03", StandInEngine.SceneName);
		// Every building stands on a "base " object, so their count is the number of buildings
		// placed.
		int placed = Game.Named("base ").Length;
		Assert.Equal("Remaining the building : " + placed, Con.GUI_txt.text);
		Assert.False(Con.GUI_titleImage.gameObject.activeSelf);
		SkipOpening();
		Assert.True(Con.GUI_titleImage.gameObject.activeSelf);
		// A drag starts driving and fades the title image.
		Game.Run("down 960 640", "drag 1000 640", "frames 30");
		Assert.True(Con.GUI_titleImage.color.a < 0.9f);
		Game.Frames(120);
		Assert.False(Con.GUI_titleImage.gameObject.activeSelf);
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void CounterSpeaksJapanese()
	{
		Game.Boot();
		StandInEngine.Language = SystemLanguage.Japanese;
		// With TYPE 1, the town is built from the stored RDATA and ODATA, so the count matches the
		// two stored lots.
		PlayerPrefs.SetInt("TYPE", 1);
		PlayerPrefs.SetString("RDATA", Layout.Roads());
		PlayerPrefs.SetString("ODATA", Layout.Lots((1, 1, 1000), (2, 2, 2000)));
		StandInEngine.LoadScene("scene03");
		Game.Frames(1);
		Assert.Equal("かいたい のこり 2", Con.GUI_txt.text);
	}

	[Fact]
	public void KnockingDownShattersAndCounts()
	{
		// Lot 1000 is House 01, 8006 the Ferris wheel and 8007 the Windmill; the straight road at
		// (3, 3) brings one car and a lamp.
		Layout.Load("scene03", Layout.Roads((3, 3, 0, 0)), Layout.Lots((3, 3, 1000), (4, 4, 8006), (3, 4, 8007), (7, 7, 2000)));
		SkipOpening();
		Assert.Equal("Remaining the building : 4", Con.GUI_txt.text);
		var house = Game.Named("House 01")[0];
		int triangles = house.GetComponent<MeshFilter>().mesh.triangles.Length;
		Game.Run("hit House");
		Game.Frames(1);
		Assert.True(house == null);
		// The house leaves a single objKaitai object.
		var piece = Game.Named("objKaitai").Single();
		Mesh m = piece.GetComponent<MeshFilter>().mesh;
		Assert.Equal(triangles, m.vertices.Length);	// a vertex for each corner of each triangle
		Assert.Equal(triangles * 2, m.triangles.Length);	// each triangle twice, both faces
		Assert.Equal("Remaining the building : 3", Con.GUI_txt.text);
		Assert.NotEqual(0f, Con.GUI_txt.transform.localRotation.eulerAngles.z, 1);	// the counter wobbles
		// (0, 2, -5) is the camera's usual place, so any other value means it is shaking.
		Vector3 cam = Game.Find<Camera>().transform.localPosition;
		Assert.NotEqual(new Vector3(0, 2, -5).ToString(), cam.ToString());	// the camera shakes
		Vector3[] start = (Vector3[])m.vertices.Clone();
		Game.Frames(20);	// the pieces wait at least 0.5 s
		Assert.Equal(start, m.vertices);
		Game.Frames(120);
		// After 140 frames the highest vertex is lower than it was at first.
		Assert.True(m.vertices.Max(v => v.y) < start.Max(v => v.y));
		// Waits up to 15 s for the piece to be destroyed; m can still be read afterwards.
		for (int k = 0; k < 60 * 15 && piece != null; k++) Game.Frames(1);
		Assert.Empty(Game.Named("objKaitai"));
		Assert.All(m.vertices, v => Assert.True(v.y <= -300f));	// gone only once every triangle has fallen

		Game.Run("hit Ferris", "hit Windmill");
		// The wheel and the windmill leave ten pieces between them, and only the 2000 lot is left
		// to count.
		Assert.Equal(8 + 2, Game.Named("objKaitai").Length);
		Assert.Equal("Remaining the building : 1", Con.GUI_txt.text);

		var car = Game.Named("Car(Clone)").Concat(Game.Named("Truck(Clone)")).Single();
		// The first three letters of the car's name, "Car" or "Tru", name it for the hit command.
		Game.Run("hit " + car.name.Substring(0, 3), "hit Lamp", "frames 1");
		Assert.True(car != null);
		Assert.Empty(Game.Named("Lamp"));
		// Cars and lamps are not counted as buildings.
		Assert.Equal("Remaining the building : 1", Con.GUI_txt.text);
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void LastBuildingEndsTheGame()
	{
		Layout.Load("scene03", Layout.Roads(), Layout.Lots((3, 3, 1000)));
		SkipOpening();
		Game.Run("hit House");
		Assert.Equal("Remaining the building : 0", Con.GUI_txt.text);
		// The end title shows between 360 and 430 frames after the last break.
		Game.Frames(60 * 6);
		Assert.False(Con.GUI_endTitleImage.gameObject.activeSelf);
		Game.Frames(70);
		Assert.True(Con.GUI_endTitleImage.gameObject.activeSelf);
		Assert.True(Con.GUI_endTitleBtn.gameObject.activeSelf);
		Assert.False(Con.GUI_Lever.gameObject.activeSelf);
		Assert.False(Con.GUI_Eye_Img.gameObject.activeSelf);
		Assert.False(Con.GUI_txt.gameObject.activeSelf);
		var body = Host.Player.GetComponent<Rigidbody>();
		// The car is stopped, so any move after this could only come from the drag.
		body.velocity = body.angularVelocity = Vector3.zero;
		Vector3 p = Host.Player.transform.position;
		Game.Run("down 960 640", "drag 1400 640", "frames 60");
		Assert.False(Con.GUI_Handle.gameObject.activeSelf);
		Assert.Equal(p.ToString(), Host.Player.transform.position.ToString());
		Game.Run("up 1400 640", "click ButtonBack", "frames 60");
		Assert.Equal("scene02", StandInEngine.SceneName);
	}

	[Fact]
	public void TrafficAndSteeringRunAsInFreeDrive()
	{
		Game.Boot();
		Game.Run("frames 130", "click ButtonStart_Kaitai", "frames 40");
		var cars = Game.Named("Car(Clone)").Concat(Game.Named("Truck(Clone)")).ToArray();
		// The same 49 cars as in the free-drive town.
		Assert.Equal(49, cars.Length);
		SkipOpening();
		Game.Run("down 700 500", "drag 1000 500");
		for (int k = 0; k < 60; k++)
		{
			Game.Frames(10);
			foreach (var c in cars)
			{
				Vector3 p = c.transform.position;
				// dx and dz are the distances to the nearest road lines; each car must be within
				// 2.5 of one and within ±35 of the centre.
				float dx = System.MathF.Abs(p.x - 10 * System.MathF.Round(p.x / 10)), dz = System.MathF.Abs(p.z - 10 * System.MathF.Round(p.z / 10));
				Assert.True(System.MathF.Min(dx, dz) <= 2.5f && System.MathF.Abs(p.x) <= 35 && System.MathF.Abs(p.z) <= 35, c.name + " off the road at " + p);
			}
		}
		Assert.InRange(Host.Player.transform.rotation.eulerAngles.y, 5f, 300f);
		Assert.True(Host.Player.transform.position.magnitude > 0.5f);
		Game.Run("click ChangeCamera", "frames 120");
		// The first camera change gives the (0, 1, 0) view, as in free drive.
		Assert.Equal(new Vector3(0, 1, 0).ToString(), Game.Find<Camera>().transform.localPosition.ToString());
	}
}
