/*
 * Tests the ad code end to end. AdFixture starts AdServer on a free loopback port with a temporary
 * flags file and points http_proxy at it, so every WWW request the game makes is answered and
 * logged there. Each test boots the game and plays into a scene through the title buttons. It then
 * checks the network order, the PlayerPrefs keys, the banner shown and the server's request log.
 * Disposing the fixture resets the proxy setting, the fill switch and the flags file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Starts the ad server stand-in on a loopback port and points the proxy setting at it.</summary>
public sealed class AdFixture : IDisposable
{
	/// <summary>
	/// Temporary file whose path is handed to AdServer; Flags rewrites it, so a later fetch returns
	/// a different order.
	/// </summary>
	readonly string flags = Path.GetTempFileName();
	public AdServer Server;
	public int Port;

	public AdFixture(string flagsText, string seconds)
	{
		File.WriteAllText(flags, flagsText);
		// Binding to port 0 lets the system pick a free port; the listener is stopped so AdServer
		// can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server = new AdServer(Port, flags, seconds);
		// WWW reads this setting on each request, so from here on the game's HTTP requests go to
		// the server on this port.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
	}

	public void Flags(string text) => File.WriteAllText(flags, text);

	/// <summary>
	/// Requests are matched by prefix, so query strings do not matter.
	/// </summary>
	public int Count(string path) { lock (Server.Requests) return Server.Requests.Count(r => r.StartsWith(path)); }

	/// <summary>
	/// Enumerable.Last throws when no request starts with the prefix.
	/// </summary>
	public string Last(string path) { lock (Server.Requests) return Server.Requests.Last(r => r.StartsWith(path)); }

	/// <summary>
	/// The proxy setting and the fill switch are process-wide, so they are reset here for later
	/// tests.
	/// </summary>
	public void Dispose()
	{
		Server.Dispose();
		Environment.SetEnvironmentVariable("http_proxy", null);
		AdStandIn.Fill = false;
		File.Delete(flags);
	}
}

public class AdTests
{
	/// <summary>
	/// Looked up on each use, so after a scene reload it returns the new AdAndroid.
	/// </summary>
	static AdAndroid Ad => Game.Find<AdAndroid>();

	/// <summary>
	/// The private network order, read by field name; it stays null when no order was built, as
	/// when offline.
	/// </summary>
	static List<string> Order => Game.Field<List<string>>(Ad, "priorityList");

	static void Play(string button = "ButtonStart_Play1")
	{
		Game.Run("frames 130", "click " + button, "frames 40");
	}

	/// <summary>Leaves the play scene with ButtonBack and comes back to it from the title.</summary>
	static void Again()
	{
		Game.Run("frames 60", "click ButtonBack", "frames 130", "click ButtonStart_Play1", "frames 40");
		Assert.Equal("scene01", StandInEngine.SceneName);
	}

	/// <summary>
	/// Returns what the commands write to the console, where opened URLs appear; the old writer
	/// comes back even if a command throws.
	/// </summary>
	static string Clicked(params string[] commands)
	{
		var old = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		try { Game.Run(commands); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	[Fact]
	public void OrderComesFromTheServerAndIsKept()
	{
		// The reply holds carriage returns, empty lines and the unknown FOO; the stored copy drops
		// only the carriage returns.
		using var ads = new AdFixture("\nFOO\nNND\n\r\nCYBERA\r\n", "5");
		Game.Boot();
		Play();
		Assert.Equal(new[] { "CYBERA" }, Order);	// NND failed and was dropped
		Assert.Equal("\nFOO\nNND\n\nCYBERA\n", PlayerPrefs.GetString("CyberaAdNetRet", ""));
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// The access time is kept as Unix seconds and must fall within the last few seconds.
		Assert.InRange(long.Parse(PlayerPrefs.GetString("CyberaAdLastAccess", "0")), now - 5, now + 1);
		Assert.Equal(1, ads.Count("/ad/flags36"));

		// within 1800 s the kept order is used and the server is not asked
		ads.Flags("MOB\n");
		Again();
		Assert.Equal(1, ads.Count("/ad/flags36"));
		Assert.Equal(new[] { "CYBERA" }, Order);

		// later, it is asked again
		PlayerPrefs.SetString("CyberaAdLastAccess", (now - 1801).ToString());
		Again();
		Assert.Equal(2, ads.Count("/ad/flags36"));
		Assert.Empty(Order);	// MOB failed: the background banner shows
		Assert.Contains(Ad.bannerImg.sprite, Ad.backGroundBanners);

		// a failed fetch keeps the last order and asks again next time
		PlayerPrefs.SetString("CyberaAdLastAccess", "0");
		PlayerPrefs.SetString("CyberaAdNetRet", "CYBERA\n");
		// No server listens on this port, so the fetch fails.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		Again();
		// The time stays at 0, so the next visit asks again; the count goes from 2 to 3 because
		// the failed fetch never reached the server.
		Assert.Equal("0", PlayerPrefs.GetString("CyberaAdLastAccess", ""));
		Assert.Equal("CYBERA\n", PlayerPrefs.GetString("CyberaAdNetRet", ""));
		Assert.NotEqual(0, PlayerPrefs.GetInt("CyberaAdCyberaBannerDisp", 0));	// the kept order's CYBERA was tried
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ads.Port);
		Again();
		Assert.Equal(3, ads.Count("/ad/flags36"));
	}

	[Fact]
	public void OfflineShowsOnlyTheBackground()
	{
		using var ads = new AdFixture("CYBERA\n", "5");
		Game.Boot();
		StandInEngine.Online = false;
		Play();
		// Offline, no order is built at all, so it is null rather than empty.
		Assert.Null(Order);
		Assert.Contains(Ad.bannerImg.sprite, Ad.backGroundBanners);
		Assert.Empty(ads.Server.Requests);
		Game.Run("frames 60", "click ButtonBack", "frames 40");
		Assert.Equal("scene00Title", StandInEngine.SceneName);
	}

	[Fact]
	public void FailingNetworksFallBackToTheBackgroundOfTheLanguage()
	{
		using var ads = new AdFixture("NND\nMOB\nIMB\n", "5");
		Game.Boot();
		Play();
		Assert.Empty(Order);
		Assert.False(Ad.csNendAdBnr.gameObject.activeSelf);
		// Background sprites come in language pairs: odd indices are English, even ones Japanese.
		int i = Array.IndexOf(Ad.backGroundBanners, Ad.bannerImg.sprite);
		Assert.Equal(1, i % 2);	// English
		Assert.True(Ad.bannerBtn.interactable);

		Game.Boot();
		StandInEngine.Language = SystemLanguage.Japanese;
		Play("ButtonStart_Kaitai");
		Assert.Equal(0, Array.IndexOf(Ad.backGroundBanners, Ad.bannerImg.sprite) % 2);

		// with the fill switch on, the first network shows and stays
		Game.Boot();
		AdStandIn.Fill = true;
		Play("ButtonStart_Chaser");
		Game.Frames(60);
		// With every network filling, none is dropped from the order.
		Assert.Equal(new[] { "NND", "MOB", "IMB" }, Order);
		Assert.True(Ad.csNendAdBnr.gameObject.activeSelf);
		Assert.Null(Ad.bannerImg.sprite);
	}

	[Fact]
	public void HouseBannerRotatesAndOpensItsPage()
	{
		using var ads = new AdFixture("CYBERA\n", "5");
		Game.Boot();
		Play();
		// The first house banner request carries c=1.
		Assert.Equal("/ad/banner/bn.php?n=36&l=en&c=1&t=c", ads.Last("/ad/banner"));
		// WWW names the texture after its URL and reads its width from the PNG header.
		Assert.Equal("http://adserver.example/ad/banner/bn.php?n=36&l=en&c=1&t=c", Ad.bannerImg.sprite.name);
		Assert.Equal(320f, Ad.bannerImg.sprite.rect.width);
		// 250 frames later there is still one request; 60 frames after that the banner has
		// rotated, so the rotation falls between the two.
		Game.Frames(60 * 5 - 50);
		Assert.Equal(1, ads.Count("/ad/banner"));
		Game.Frames(60);
		Assert.Equal("/ad/banner/bn.php?n=36&l=en&c=2&t=c", ads.Last("/ad/banner"));
		// A press that moves 5 px counts as a tap and opens the rd.php page of the banner shown
		// now, with c=2.
		Assert.Contains("OpenURL http://adserver.example/ad/banner/rd.php?n=36&l=en&c=2&t=c", Clicked("down 900 40", "drag 905 45", "up 905 45"));
		Assert.DoesNotContain("OpenURL", Clicked("down 900 40", "drag 960 40", "up 960 40"));	// a swipe is no tap
	}

	[Fact]
	public void FailedHouseBannerIsSkippedForTheDay()
	{
		using var ads = new AdFixture("CYBERA\n", "0");
		Game.Boot();
		Play();
		Assert.Equal(1, ads.Count("/ad/banner"));
		// A failed banner stores today as a yyyyMMdd number, and the background sprite shows
		// instead.
		Assert.Equal(int.Parse(DateTime.Now.ToString("yyyyMMdd")), PlayerPrefs.GetInt("CyberaAdCyberaBannerDisp", 0));
		Assert.Contains(Ad.bannerImg.sprite, Ad.backGroundBanners);
		// Tapping the background opens the site page with the language.
		Assert.Contains("OpenURL http://adserver.example/&lang=en", Clicked("down 900 40", "up 900 40"));
		Again();
		Assert.Equal(1, ads.Count("/ad/banner"));
		// another day it is tried again
		PlayerPrefs.SetInt("CyberaAdCyberaBannerDisp", 20000101);
		Again();
		Assert.Equal(2, ads.Count("/ad/banner"));
	}

	[Fact]
	public void BackCountsExitsAndSometimesShowsTheInterstitial()
	{
		using var ads = new AdFixture("", "5");
		Game.Boot();
		AdStandIn.Fill = true;
		Play();
		// Two Back clicks in a row raise the exit counter only once.
		Game.Run("frames 60", "click ButtonBack", "click ButtonBack", "frames 40");
		Assert.Equal(1, PlayerPrefs.GetInt("CyberaAdEndCounter", 0));	// a second press counts nothing
		Assert.Equal("scene00Title", StandInEngine.SceneName);
		// Twelve exits starting from 7 bring the counter back to 7.
		PlayerPrefs.SetInt("CyberaAdEndCounter", 7);
		int shown = 0;
		for (int n = 0; n < 12; n++)
		{
			Game.Run("frames 130", "click ButtonStart_Play1", "frames 100");
			// Kept before Escape, because Ad would find the next scene's object afterwards.
			var ad = Ad;
			Game.Run("key escape", "frames 1");
			// A null interstitial field after Escape is counted as shown.
			if (Game.Field<GoogleMobileAds.Api.InterstitialAd>(ad, "Admob_ins") == null) shown++;
			Game.Frames(40);
			Assert.Equal("scene00Title", StandInEngine.SceneName);
		}
		Assert.Equal(7, PlayerPrefs.GetInt("CyberaAdEndCounter", 0));
		// Shown at least once but not on every exit.
		Assert.InRange(shown, 1, 11);
	}
}
