using System;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty scene, as the host would load one.</summary>
public abstract class Scene : IDisposable {
	protected Scene() {
		Host.Clear();
		Host.trace = text => Assert.False(text.StartsWith("Exception"), text);
		MSenceManager._isPlaySound = true;
	}

	public void Dispose() { Host.Clear(); }

	protected static T Make<T>(string name = "obj", Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent);
		}
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	protected static T[] Many<T>(int n, string name) where T : Component {
		return Enumerable.Range(0, n).Select(i => Make<T>(name + i)).ToArray();
	}

	/// <summary>Writes blank 1x1 PNGs into a new temporary streaming folder.</summary>
	protected static void Png(params string[] names) {
		Host.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName + "/";
		foreach (string name in names) {
			File.WriteAllBytes(Host.streamingAssetsPath + name + ".png", Convert.FromBase64String(
				"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
		}
	}

	/// <summary>The scene change: two bat animations, a cover and a sound.</summary>
	protected static FinishNode Finish() {
		FinishNode node = Make<FinishNode>("finish");
		node._bat_1 = Make<SkeletonAnimation>("bat 1");
		node._bat_2 = Make<SkeletonAnimation>("bat 2");
		node._menghei = Make<Transform>("cover");
		node._audioPlayer = node.gameObject.AddComponent<AudioSource>();
		node._sound = new AudioClip { name = "bats" };
		return node;
	}

	protected static MDelayAction Delay(float time, string name = "delay") {
		MDelayAction delay = Make<MDelayAction>(name);
		delay._duringTime = time;
		return delay;
	}

	/// <summary>A board with short open and close actions.</summary>
	protected static T Board<T>(string name = "board") where T : MBoard {
		T board = Make<T>(name);
		board._openAction = Delay(0.1f, name + " open");
		board._closeAction = Delay(0.1f, name + " close");
		return board;
	}

	/// <summary>Whether the ad SDK still holds one of the object's handlers.</summary>
	protected static bool Holds(Delegate handlers, object target) {
		return handlers != null && handlers.GetInvocationList().Any(h => h.Target == target);
	}

	/// <summary>An ad shows as the scene starts, and the scene is left before the ad is removed:
	/// its manager lets go of every ad handler.</summary>
	protected static void LeaveWhileTheAdShows(MSenceManager m, AdType type) {
		Host.Frame(0.1f);
		PluginManager.Instance.OnAdsShowHandler(type);
		Assert.False(Holds(PluginManager.Instance.OnAdsShowHandler, m));
		Assert.True(Holds(PluginManager.Instance.OnAdsRemoveHandler, m));
		m._finishNode.playLoadding("homePage");
		Host.Frame(0.1f);
		Assert.False(Holds(PluginManager.Instance.OnAdsRemoveHandler, m));
		Assert.False(Holds(PluginManager.Instance.OnAdsFailedHandler, m));
	}

	/// <summary>No ad answers, so a level's first board opens after the 2 s fallback, which lets go
	/// of the ad show handler; it is closed.</summary>
	protected static void OpenFirstBoard(MSenceManager m) {
		Host.Run(1.9f);
		Assert.False(m._boards[0]._closeBtn.enabled);
		Assert.True(Holds(PluginManager.Instance.OnAdsShowHandler, m));
		Host.Run(0.5f);
		Assert.True(m._boards[0]._closeBtn.enabled);
		Assert.False(Holds(PluginManager.Instance.OnAdsShowHandler, m));
		Host.Click(m._boards[0]._closeBtn);
		Host.Run(1);
	}

	/// <summary>The main camera with a scene manager left disabled, so that its scene doesn't
	/// start, and the book board (one spot) that its setSceneEnable checks.</summary>
	protected static MSceneLoadding1 Manager() {
		MSceneLoadding1 manager = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneLoadding1>();
		manager.enabled = false;
		manager._audioPlayer = manager.gameObject.AddComponent<AudioSource>();
		manager._audioUIPLayer = manager.gameObject.AddComponent<AudioSource>();
		manager._bookBoard = Board<MBookBoard>("book");
		manager._bookBoard._masks = new[] { Make<Transform>("mask") };
		manager._bookBoard._rightLogos = new[] { Make<Transform>("tick") };
		manager._bookBoard._openBtn = Make<Button>("book button");
		return manager;
	}
}
