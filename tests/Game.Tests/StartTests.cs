/*
 * Tests drive the game's opening flow on a simulated host: the loading scene, the home page, the
 * music controller and the finish node's transition. Each test builds objects through Scene
 * helpers, then advances time with Host.Frame and Host.Run. It checks component state, the Host
 * trace log and the scene name Host reports as requested. Time steps bracket the expected moments,
 * so a scene is asserted null just before and named just after.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start of the game: loading scene, home page, the music and the transition.</summary>
public class StartTests : Scene {
	/// <summary>The loading scene's music, silent at first and kept across scene loads.</summary>
	static AudioSource Music() {
		AudioSource music = Make<AudioSource>("AudioDontMove");
		// Volume starts at 0 so the controller's fade-in can be measured; _isDelete false is what
		// lets the music survive Application.LoadLevel in E2.
		music.volume = 0;
		music.gameObject.AddComponent<AudioController>()._isDelete = false;
		return music;
	}

	/// <summary>The home page as the loading scene leaves it: the music kept, Start disabled.</summary>
	static MSceneHomePage Home() {
		Music();
		MSceneHomePage home = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneHomePage>();
		home._audioPlayer = home.gameObject.AddComponent<AudioSource>();
		home._bjAudio = Make<AudioSource>("home music");
		home._finishNode = Finish();
		home._sounds = new[] { new AudioClip { name = "intro" } };
		home._spineAnims = new[] { Make<SkeletonAnimation>("title") };
		home._particles = new[] { Make<ParticleSystem>("stars") };
		home._btns = new[] { Make<Button>("Start") };
		// Start begins disabled; the ad test expects it enabled once the intro has run.
		home._btns[0].enabled = false;
		home._boards = new MBoard[] { Board<MBoard>("settings"), Board<MBoard>("privacy") };
		// Seven zero-delay actions fill the array; F2 invokes indices 4 and 3 directly.
		home._UIActions = new MAction[7];
		for (int i = 0; i < 7; i++) {
			home._UIActions[i] = Delay(0, "UI " + i);
		}
		return home;
	}

	[Fact]
	public void F1_LoadingPlaysIntroFadesMusicInAndAsksForHome() {
		MSceneLoadding1 loading = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneLoadding1>();
		loading._finishNode = Finish();
		loading._audioPlayer = Music();
		// One frame first so the components start before time runs.
		Host.Frame(1 / 60f);
		Assert.Equal("9", loading._finishNode._bat_2.state.tracks[0].animationName);
		Host.Run(1);
		Assert.True(loading._audioPlayer.isPlaying);
		// One second in, the volume is near 0.2; E2 shows it reaching 1 by 5.1 seconds.
		Assert.InRange(loading._audioPlayer.volume, 0.19f, 0.21f);
		Host.Run(1.9f);
		// Nothing is requested at 2.9 seconds, and homePage is requested by 3.1.
		Assert.Null(Host.scene);
		Host.Run(0.2f);
		Assert.Equal("homePage", Host.scene);
	}

	[Fact]
	public void F2_HomePlaysIntroWhenNoAdComesAndStartAsksForStory() {
		List<string> log = new List<string>();
		Host.trace += log.Add;
		MSceneHomePage home = Home();
		Button start = home._btns[0];
		// Non-zero values show the home page resets both keys; the -1 default tells a reset from a
		// missing key.
		PlayerPrefs.SetInt("successedLevel", 3);
		PlayerPrefs.SetInt("curLevel", 2);
		Host.Frame(1 / 60f);
		home._UIActions[4].runAction();
		home._UIActions[3].runAction();
		Host.PressKey(KeyCode.Escape);
		Host.Run(1.9f);
		Assert.Equal(0, PlayerPrefs.GetInt("successedLevel", -1));
		Assert.Equal(0, PlayerPrefs.GetInt("curLevel", -1));
		Assert.Contains("OpenURL http://www.studio.example/privacy-policy/", log);
		Assert.Contains("Quit", log);
		Assert.Contains("Module comb1.0_home", log);
		// With no ad, the intro has not started at 1.9 seconds but has by 2.1.
		Assert.Empty(home._spineAnims[0].state.tracks);
		Host.Run(0.2f);
		Assert.Equal("animation", home._spineAnims[0].state.tracks[0].animationName);
		Assert.False(Holds(PluginManager.Instance.OnAdsShowHandler, home));
		Assert.Contains("Sound intro", log);
		Host.Click(start);
		// 1.3 seconds after the click, Start is disabled with particles stopped; a second click
		// 0.3 seconds later starts them, and the story is requested within 7 seconds.
		Host.Run(1.3f);
		Assert.False(start.enabled);
		Assert.False(home._particles[0].isPlaying);
		Host.Run(0.3f);
		Host.Click(start);
		Assert.True(home._particles[0].isPlaying);
		Host.Run(7);
		Assert.Equal("storyPage", Host.scene);
	}

	[Fact]
	public void F2_ShownAdWaitsForItsRemovalAndLetsGoOfItsHandler() {
		// Clearing both handlers means the calls below reach only what the home page subscribed.
		PluginManager.Instance.OnAdsShowHandler = null;
		PluginManager.Instance.OnAdsRemoveHandler = null;
		MSceneHomePage home = Home();
		Host.Frame(1 / 60f);
		PluginManager.Instance.OnAdsShowHandler(AdType.Full);
		// The show handler unsubscribes itself; the intro then waits for the removal event and
		// starts within 1.6 seconds of it.
		Assert.Null(PluginManager.Instance.OnAdsShowHandler);
		Host.Run(4);
		Assert.Empty(home._spineAnims[0].state.tracks);
		PluginManager.Instance.OnAdsRemoveHandler(AdType.Full);
		Host.Run(1.6f);
		Assert.Equal("animation", home._spineAnims[0].state.tracks[0].animationName);
		Assert.True(home._btns[0].enabled);
	}

	[Fact]
	public void F2_HomeLeftWhileItsAdShowsLetsGoOfItsHandlers() {
		LeaveWhileTheAdShows(Home(), AdType.Full);
	}

	[Fact]
	public void E2_AudioControllerFadesInAndOutAndOutlivesSceneLoads() {
		AudioSource music = Music();
		Transform other = Make<Transform>("other");
		Host.Run(1);
		Assert.True(music.isPlaying);
		Assert.InRange(music.volume, 0.19f, 0.21f);
		Host.Run(4.1f);
		Assert.Equal(1, music.volume);
		// From full volume, the fade-out reaches 0.85 after one second and stops the source by 6.8
		// seconds.
		music.GetComponent<AudioController>().graduallyStop();
		Host.Run(1);
		Assert.InRange(music.volume, 0.84f, 0.86f);
		Host.Run(5.8f);
		Assert.Equal(0, music.volume);
		Assert.False(music.isPlaying);
		Application.LoadLevel("map");
		Host.Frame(1 / 60f);
		// Unity's overloaded == makes a destroyed object equal null, so the load destroyed other
		// but kept the music.
		Assert.True(other == null);
		Assert.True(music != null);
		// With sound switched off, graduallyPlay leaves the music silent and stopped.
		MSenceManager._isPlaySound = false;
		music.GetComponent<AudioController>().graduallyPlay();
		Host.Run(1);
		Assert.Equal(0, music.volume);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void E3_FinishNodePlaysBatsThenLoadsSceneAndHomeAtOnce() {
		AudioSource music = Make<Camera>("Main Camera").gameObject.AddComponent<AudioSource>();
		music.gameObject.AddComponent<AudioController>();
		FinishNode node = Finish();
		// With these times, the second bat starts by 1.1 seconds and map is requested between 2.9
		// and 3.1.
		node._spineTime1 = 1;
		node._spineTime2 = 2;
		Host.Frame(1 / 60f);
		node.playLoadding("map");
		Assert.Equal("animation", node._bat_1.state.tracks[0].animationName);
		Assert.Empty(node._bat_2.state.tracks);
		Assert.Single(node._audioPlayer.oneShots);
		Host.Run(1.1f);
		Assert.Equal("9", node._bat_2.state.tracks[0].animationName);
		Assert.Equal(Vector3.one * 100, node._menghei.localScale);
		Assert.True(music.volume < 1);
		Host.Run(1.8f);
		Assert.Null(Host.scene);
		Host.Run(0.2f);
		Assert.Equal("map", Host.scene);
		node = Finish();
		// homePage is requested at once, with no bat animation started.
		node.playLoadding("homePage");
		Assert.Equal("homePage", Host.scene);
		Assert.Empty(node._bat_1.state.tracks);
	}
}
