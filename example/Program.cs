// The host's part, as Unity plays it: builds the loading scene, runs frames at 60 per second,
// builds the home page when the game asks for it, taps Start once it is enabled, and ends when the
// game asks for the story. What the game does is printed through Host.trace.
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

static class Program {
	static T Make<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	static MDelayAction Delay(string name, float time) {
		MDelayAction delay = Make<MDelayAction>(name);
		delay._duringTime = time;
		return delay;
	}

	/// <summary>The transition: two bat animations, a cover and a sound.</summary>
	static FinishNode Finish() {
		FinishNode node = Make<FinishNode>("FinishNode");
		node._bat_1 = Make<SkeletonAnimation>("bat 1");
		node._bat_2 = Make<SkeletonAnimation>("bat 2");
		node._menghei = new GameObject("cover").transform;
		node._audioPlayer = node.gameObject.AddComponent<AudioSource>();
		node._sound = new AudioClip { name = "bats" };
		return node;
	}

	/// <summary>The music starts silent and is kept across scene loads.</summary>
	static void Loading() {
		MSceneLoadding1 manager = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneLoadding1>();
		manager._finishNode = Finish();
		manager._audioPlayer = Make<AudioSource>("AudioDontMove");
		manager._audioPlayer.volume = 0;
		manager._audioPlayer.gameObject.AddComponent<AudioController>()._isDelete = false;
	}

	/// <summary>Start waits disabled for the intro; board 0 is the settings, board 1 the privacy page.</summary>
	static Button Home() {
		MSceneHomePage home = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneHomePage>();
		home._audioPlayer = home.gameObject.AddComponent<AudioSource>();
		home._bjAudio = Make<AudioSource>("home music");
		home._finishNode = Finish();
		home._sounds = new[] { new AudioClip { name = "intro" } };
		home._spineAnims = new[] { Make<SkeletonAnimation>("title") };
		home._particles = new[] { Make<ParticleSystem>("stars") };
		home._btns = new[] { Make<Button>("Start") };
		home._btns[0].enabled = false;
		home._boards = new MBoard[2];
		for (int i = 0; i < 2; i++) {
			home._boards[i] = Make<MBoard>("board " + i);
			home._boards[i]._openAction = Delay("open " + i, 0.3f);
			home._boards[i]._closeAction = Delay("close " + i, 0.3f);
		}
		home._UIActions = new MAction[7];
		for (int i = 0; i < 7; i++) {
			home._UIActions[i] = Delay("UI action " + i, 0.3f);
		}
		return home._btns[0];
	}

	static int Main() {
		Host.trace = text => Console.WriteLine(Time.time.ToString("0.00").PadLeft(6) + "s  " + text);
		Loading();
		Button start = null;
		bool tapped = false;
		for (int frame = 0; frame < 60 * 30; frame++) {
			Host.Frame(1 / 60f);
			if (Host.scene == "storyPage") {
				return 0;
			}
			if (Host.scene == "homePage" && start == null) {
				Host.trace("Host builds homePage");
				start = Home();
			} else if (start != null && start.enabled && !tapped) {
				Host.trace("Host taps Start");
				Host.Click(start);
				tapped = true;
			}
		}
		Host.trace("storyPage was never asked for");
		return 1;
	}
}
