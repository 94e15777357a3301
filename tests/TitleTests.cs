/*
 * Boots the run and checks the fade into the title, the sound and handle settings stored in
 * PlayerPrefs, the moving title parts and the back key. Each test starts from Game.Boot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
	[Fact]
	public void StartFadesFromTheBootSceneToTheTitle()
	{
		Game.Boot();
		Assert.Equal("scene00Base", StandInEngine.SceneName);
		var fade = Game.Find<FadeManager>();
		Game.Frames(30);
		// After 30 of the fade's frames, the alpha is near its halfway point.
		float half = Game.Field<float>(fade, "fadeAlpha");
		Assert.InRange(half, 0.4f, 0.6f);
		Game.Frames(32);
		Assert.Equal("scene00Title", StandInEngine.SceneName);
		// The same FadeManager survives the scene change.
		Assert.True(fade == Game.Find<FadeManager>());
		// a second change asked during the fade is ignored
		FadeManager.Instance.LoadLevel("scene02", 0.1f);
		Game.Frames(90);
		Assert.Equal("scene00Title", StandInEngine.SceneName);
		Assert.Equal(0f, Game.Field<float>(fade, "fadeAlpha"), 2);
		Assert.False(Game.Field<bool>(fade, "isFading"));
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void SettingsStepAndAreKept()
	{
		Game.Boot();
		Game.Frames(90);
		var c = Game.Find<controller00>();
		var snd = Game.Find<mainSound>();
		float[] volumes = { 0.3f, 0.05f, 0f, 1f };
		for (int i = 0; i < 4; i++)
		{
			Game.Run("click ButtonSE");
			// The SE setting cycles 0 to 3. Settings 1, 2, 3 and 0 give volumes of 0.3, 0.05, 0
			// and 1 on both sources.
			Assert.Equal((i + 1) % 4, PlayerPrefs.GetInt("TERU36SE", -1));
			Assert.Equal(volumes[i], snd.as1.volume);
			Assert.Equal(volumes[i], snd.as2.volume);
			Assert.Same(c.spSe[(i + 1) % 4], c.imgSe.sprite);
		}
		snd.PlaySoundSE(0);
		snd.PlaySoundSE2(1);
		snd.StopSoundSE();	// stops the first source's effect, not the second's
		Assert.False(snd.as1.isPlaying);
		Assert.True(snd.as2.isPlaying);
		Assert.True(c.asBgm.isPlaying);
		Game.Run("click ButtonBGM");
		Assert.False(c.asBgm.isPlaying);
		Assert.Equal(1, PlayerPrefs.GetInt("TERU36BGM", -1));
		Assert.Same(c.spBgm[1], c.imgBgm.sprite);

		Assert.False(c.cnvSetting.gameObject.activeSelf);
		Game.Run("click ButtonSETTING");
		Assert.True(c.cnvSetting.gameObject.activeSelf);
		Assert.Same(c.spHandleShowTypeE[0], c.imgHandleShowType.sprite);
		// The handle setting starts at 0 here; two presses give 2, one more wraps it to 0, and the
		// next press makes it 1 before the panel closes.
		Game.Run("click ButtonSETTING01", "click ButtonSETTING01");
		Assert.Equal(2, PlayerPrefs.GetInt("TERU36HST", -1));
		Assert.Same(c.spHandleShowTypeE[2], c.imgHandleShowType.sprite);
		Game.Run("click ButtonSETTING01");
		Assert.Equal(0, PlayerPrefs.GetInt("TERU36HST", -1));
		Game.Run("click ButtonSETTING01", "click ButtonSETTING");
		Assert.False(c.cnvSetting.gameObject.activeSelf);
		// The loop left SE at 0, so two presses store 2, which the reloaded title shows with
		// volume 0.05.
		Game.Run("click ButtonSE", "click ButtonSE");

		// loaded again, the title shows what was saved
		StandInEngine.LoadScene("scene00Title");
		Game.Frames(2);
		c = Game.Find<controller00>();
		Assert.Same(c.spSe[2], c.imgSe.sprite);
		Assert.Same(c.spBgm[1], c.imgBgm.sprite);
		Assert.False(c.asBgm.isPlaying);
		Assert.Equal(0.05f, Game.Find<mainSound>().as1.volume);
		Game.Run("click ButtonSETTING");
		Assert.Same(c.spHandleShowTypeE[1], c.imgHandleShowType.sprite);
		Assert.Equal(0, StandInEngine.Errors);
	}

	[Fact]
	public void TitlePartsMove()
	{
		Game.Boot();
		StandInEngine.Language = SystemLanguage.Japanese;
		Game.Frames(62);
		var c = Game.Find<controller00>();
		var lang = Game.Find<uguiChangeImageForLang>();
		// Under Japanese the image takes the Japanese sprite and a width of 800.
		Assert.Same(lang.spJ, lang.myImage.sprite);
		Assert.Equal(800f, lang.myImage.rectTransform.sizeDelta.x);

		Vector2 start = c.rectTBtns[1].anchoredPosition;
		float x3 = c.rectT[3].anchoredPosition.x;
		Game.Frames(60);	// 1 s: the first button slides, the second still waits below
		Assert.True(c.rectTBtns[0].anchoredPosition.y > -377f);
		Assert.Equal(-377f, c.rectTBtns[1].anchoredPosition.y, 1);
		Game.Frames(240);
		for (int i = 0; i < c.rectTBtns.Length; i++) Assert.Equal(200f, c.rectTBtns[i].anchoredPosition.y, 1);
		// the last strip passed the canvas width and wrapped back to -320
		Assert.True(c.rectT[3].anchoredPosition.x < x3);
		Assert.True(c.rectT[0].anchoredPosition.x > -320f);

		var bob = Game.Find<sinMove>();
		for (int i = 0; i < 20; i++)
		{
			Game.Frames(60);
			// The bobbing part's offset stays between 0 and 62 each second.
			Assert.InRange(bob.recT.offsetMin.y, 0f, 62f);
		}
		Assert.True(bob.recT.offsetMin.y > 30f);
		Assert.Equal("60", Game.Find<fps>().gtxt.text);
	}

	[Fact]
	public void BackKeyOnTheTitleQuits()
	{
		Game.Boot();
		Game.Frames(90);
		Game.Run("key escape", "frames 5");
		// Escape on the title sets the host's quit flag and leaves the scene unchanged.
		Assert.True(Host.Quit);
		Assert.Equal("scene00Title", StandInEngine.SceneName);
	}
}
