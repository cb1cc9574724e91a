/*
 * Tests for pieces shared by the scenes: the base manager's start-up, the book board, the store's
 * failing purchases, the price box's reward, the unlock button's rewarded ad, picture-changing
 * components, image cloning and MathTool's smoothing. Level empties the loading scene's init so
 * that only the shared Start runs, and it exposes updateReward so a test can finish a level
 * directly. PriceBox and Manager from Scene build the boards these tests need. Each test reads its
 * results through Host, PlayerPrefs, the trace log and component state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : Scene {
	/// <summary>The loading scene without its own init (which loads "homePage"), so that the shared
	/// manager's Start runs alone; updateReward, which only the big levels call, is reached here.</summary>
	class Level : MSceneLoadding1 {
		protected override void init() { }
		public bool Reward(int i) { return updateReward(i); }
	}

	/// <summary>
	/// Three boxes, each an Image with a Button and spaced 2 apart on x, plus a text, a reward
	/// sprite, sparks and the board's own finish node; the tests later click a box and read the
	/// reward sprite.
	/// </summary>
	static MPriceBoxBoard PriceBox() {
		MPriceBoxBoard board = Board<MPriceBoxBoard>("price box");
		board._boxs = new Transform[3];
		board._boxOpenPics = new Sprite[3];
		for (int i = 0; i < 3; i++) {
			board._boxs[i] = Make<Image>("box").transform;
			board._boxs[i].gameObject.AddComponent<Button>();
			board._boxs[i].position = new Vector3(i * 2, 0, 0);
		}
		board._text = Make<Image>("text").transform;
		board._rewordSprite = Make<SpriteRenderer>("reward").transform;
		board._finishParticle = Make<ParticleSystem>("sparks");
		board._finishNode = Finish();
		board._audioPlayer = board.gameObject.AddComponent<AudioSource>();
		return board;
	}

	[Theory, InlineData("allUnLocked"), InlineData("")]
	public void E6_ManagerLoadsPicturesTogglesSoundAndEndsTheLevel(string key) {
		// Two 1x1 pictures in a fresh streaming folder; _texFiles maps them, in order, onto a
		// SpriteRenderer and an Image.
		Png("a", "b");
		Level m = Make<Camera>("Main Camera").gameObject.AddComponent<Level>();
		m._texFiles = new[] { "a.png", "b.png" };
		m._needTexs = new[] { Make<SpriteRenderer>("a").transform, Make<Image>("b").transform };
		m._finishNode = Finish();
		m._audioPlayer = m.gameObject.AddComponent<AudioSource>();
		m._audioUIPLayer = Make<AudioSource>("ui", m.transform);
		m._musicBtn = Make<Image>("music").gameObject.AddComponent<Button>();
		m._musicOpenTex = new Sprite();
		m._musicCloseTex = new Sprite();
		m._musicBtnClickAction = Delay(0);
		m._bookBoard = Board<MBookBoard>("book");
		m._bookBoard._masks = new[] { Make<Transform>("mask") };
		m._bookBoard._openBtn = Make<Button>("book button");
		m._bookBoard._audioPlayer = m._audioPlayer;
		m._finishParticle = Make<ParticleSystem>("finish sparks");
		m._priceBox = PriceBox();
		// Only the allUnLocked row sets the unlock flag; curLevel 2 is the level being finished.
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.SetInt("curLevel", 2);
		// After the first frame the screen is covered (scale 100) while pictures load. After the
		// second frame the cover is gone, the sprite's texture is 1 pixel wide, and the Image's
		// sprite carries the file's base name.
		Host.Frame(0.1f);
		Assert.Equal(100, m._finishNode._menghei.localScale.x);
		Host.Frame(0.1f);
		Assert.Equal(0, m._finishNode._menghei.localScale.x);
		Assert.Equal(1, m._needTexs[0].GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.Equal("b", m._needTexs[1].GetComponent<Image>().sprite.name);
		// Each click flips the sound: first off (both players at volume 0, closed icon), then on
		// again (volume 1, open icon).
		foreach (float volume in new[] { 0f, 1f }) {
			Host.Click(m._musicBtn);
			Host.Frame(0.1f);
			Assert.All(new[] { m._audioPlayer, m._audioUIPLayer }, a => Assert.Equal(volume, a.volume));
			Assert.Same(volume == 0 ? m._musicCloseTex : m._musicOpenTex, m._musicBtn.GetComponent<Image>().sprite);
		}
		// Finishing reward 0 succeeds and disables the music button. After 10 s, the unlocked row
		// reaches the map and saves successedLevel 3, one past curLevel 2. The other row stays on
		// the level, saves nothing and leaves the price box's first box clickable.
		Assert.True(m.Reward(0));
		Assert.False(m._musicBtn.enabled);
		Host.Run(10);
		Assert.Equal(key == "" ? null : "map", Host.scene);
		Assert.Equal(key == "" ? 0 : 3, PlayerPrefs.GetInt("successedLevel", 0));
		Assert.True(key != "" || m._priceBox._boxs[0].GetComponent<Button>().enabled);
	}

	[Fact]
	public void E6_SceneWithoutPicturesToLoadIsUncovered() {
		Level m = Make<Camera>("Main Camera").gameObject.AddComponent<Level>();
		m._finishNode = Finish();
		// With no pictures to load, the cover is already down after one frame.
		Host.Frame(0.1f);
		Assert.Equal(0, m._finishNode._menghei.localScale.x);
	}

	[Fact]
	public void D2_BookBoardTicksEachSpotOnce() {
		MBookBoard book = Manager()._bookBoard;
		book._masks = new[] { Make<Transform>("mask 0"), Make<Transform>("mask 1") };
		book._audioPlayer = Make<AudioSource>("book sound");
		Host.Frame(0.1f);
		// showSuccess is true only the first time a spot is ticked, and getAllSuccessed becomes
		// true only once both spots are ticked.
		Assert.True(book.showSuccess(0));
		Assert.False(book.showSuccess(0));
		Assert.False(book.getAllSuccessed());
		Assert.True(book.showSuccess(1));
		Assert.True(book.getAllSuccessed());
	}

	[Fact]
	public void D3_StoreBoardBuysFailUnpaidAndRestoreFindsNothing() {
		List<string> log = new List<string>();
		// Adding to trace keeps the base class's exception check and also records every line for
		// the alert checks.
		Host.trace += log.Add;
		Manager();
		MStoreBoard._goumai1Enable = MStoreBoard._goumai2Enable = true;
		MStoreBoard store = Board<MStoreBoard>("store");
		store._goumai1 = Make<Image>("buy 1").gameObject.AddComponent<MTouchPurchse>();
		store._goumai2 = Make<Image>("buy 2").gameObject.AddComponent<MTouchPurchse>();
		Button restore = Make<Button>("restore");
		store._btns = new[] { restore };
		store._restoreClickAction = Delay(0.1f);
		Host.Frame(0.1f);
		// Both buys fail with one alert each, and restore is disabled while it runs. A frame
		// later, restore reports that nothing was bought and is enabled again, and neither unlock
		// key has been set.
		Host.Click(store._goumai1);
		Host.Click(store._goumai2);
		Host.Click(restore);
		Assert.False(restore.enabled);
		Host.Frame(0.1f);
		Assert.Equal(2, log.Count(l => l == "Alert Purchase failed."));
		Assert.Contains("Alert Sorry! It looks like you haven't purchased anything yet.", log);
		Assert.True(restore.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("allUnLocked", 0) + PlayerPrefs.GetInt("allUnLocked_1", 0));
		// Once allUnLocked is set, a buy is refused with the already-purchased alert.
		PlayerPrefs.SetInt("allUnLocked", 1);
		Host.Click(store._goumai1);
		Assert.Contains("Alert You've already purchased all items.", log);
	}

	[Fact]
	public void D4_PriceBoxGivesARewardNotYetUnlockedAndGoesToTheMap() {
		Manager();
		MPriceBoxBoard board = PriceBox();
		// Lock keys are set before the board starts. After 5 s and a tap on the middle box, Single
		// requires exactly one key among lock_35 to lock_48 to be set, and the reward sprite must
		// show that entry of Info._rewordPixNames.
		foreach (int i in Enumerable.Range(86, 14).Concat(Enumerable.Range(111, 6))) {
			PlayerPrefs.SetInt("lock_" + i, 1);
		}
		Host.Frame(0.1f);
		board.openBoard();
		Host.Run(5);
		Host.Click(board._boxs[1].GetComponent<Button>());
		int id = Enumerable.Range(35, 14).Single(i => PlayerPrefs.GetInt("lock_" + i, 0) == 1);
		Assert.Equal(Info._rewordPixNames[id], board._rewordSprite.GetComponent<SpriteRenderer>().sprite.name);
		Host.Run(12);
		Assert.Equal("map", Host.scene);
	}

	[Fact]
	public void E1_UnlockAsksForARewardedAdAndUnlocksOnlyOnReward() {
		MSceneLoadding1 m = Manager();
		Button home = m._homeBtn = Make<Button>("home");
		// The pref named unlocked is set, so the MTouchUnLock with that name starts hidden, while
		// the one named lock stays visible.
		PlayerPrefs.SetInt("unlocked", 1);
		MTouchUnLock unlocked = Make<MTouchUnLock>("unlocked");
		MTouchUnLock lockBtn = Make<MTouchUnLock>("lock");
		lockBtn._particle = Make<ParticleSystem>("sparks");
		Host.Frame(0.1f);
		Assert.Equal(Vector3.zero, unlocked.transform.localScale);
		// With sound on and then off, a tap mutes the player and disables home while the ad is
		// requested. A frame later home is back and the volume returns to 0.5, or stays 0 with
		// sound off; the lock is still shown because no reward came.
		foreach (bool sound in new[] { true, false }) {
			MSenceManager._isPlaySound = sound;
			Host.Click(lockBtn);
			Assert.False(home.enabled);
			Assert.Equal(0, m._audioPlayer.volume);
			Host.Frame(0.1f);
			Assert.True(home.enabled);
			Assert.Equal(sound ? 0.5f : 0, m._audioPlayer.volume);
			Assert.Equal(Vector3.one, lockBtn.transform.localScale);
		}
		// Only the reward callback hides the lock and saves lock = 1.
		PluginManager.Instance.OnAdsRewardHandler("", 0, false);
		Assert.Equal(Vector3.zero, lockBtn.transform.localScale);
		Assert.Equal(1, PlayerPrefs.GetInt("lock", 0));
	}

	[Fact]
	public void E4_CanChangeLoadsTheNumberedPicture() {
		Png("pic1");
		// The path plus number 1 matches the pic1 file written into this folder.
		Info._streamPath = Host.streamingAssetsPath;
		MSpriteCanChange sprite = Make<SpriteRenderer>("sprite").gameObject.AddComponent<MSpriteCanChange>();
		MSpriteCanChange image = Make<Image>("image").gameObject.AddComponent<MSpriteCanChange>();
		MPainterCanChange painter = Make<RenderTexturePainter>("painter").gameObject.AddComponent<MPainterCanChange>();
		sprite.path = image.path = painter.path = "pic";
		Host.Frame(0.1f);
		sprite.changeText(1);
		image.changeText(1);
		painter.changeText(1);
		// One frame after changeText(1), the sprite, the Image and the painter's source texture
		// all hold the 1-pixel picture.
		Host.Frame(0.1f);
		Assert.Equal(1, sprite.GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.Equal(1, image.GetComponent<Image>().sprite.texture.width);
		Assert.Equal(1, painter.GetComponent<RenderTexturePainter>().sourceTexture.width);
	}

	[Fact]
	public void E5_CloneImageAndMathTool() {
		Transform parent = Make<Transform>("parent");
		CloneObj obj = Make<RectTransform>("sticker", parent).gameObject.AddComponent<CloneObj>();
		obj.gameObject.AddComponent<SpriteRenderer>();
		obj.transform.position = new Vector3(1, 2, 0);
		Sprite pic = Sprite.Create(new Texture2D(4, 2), new Rect(0, 0, 4, 2), Vector2.zero);
		// The copy becomes the parent's second child, at the original's position and holding the
		// given sprite, while the original's sprite stays null.
		obj.cloneImage(pic);
		Transform copy = parent.GetChild(1);
		Assert.Same(pic, copy.GetComponent<SpriteRenderer>().sprite);
		Assert.Null(obj.GetComponent<SpriteRenderer>().sprite);
		Assert.Equal(obj.transform.position, copy.position);
		// smooth(10, 2, t) gives 0 at t = 0, 5 at t = 1 and 10 at t = 2.
		Assert.Equal(0, MathTool.smooth(10f, 2, 0));
		Assert.Equal(5, MathTool.smooth(10f, 2, 1), 4);
		Assert.Equal(10, MathTool.smooth(10f, 2, 2), 4);
		// For these inputs springSmooth gives 2.4 and -0.6. The Vector2 form with the first case's
		// values on y and zeros on x gives the same 2.4 on y and 0 on x.
		Assert.Equal(2.4f, MathTool.springSmooth(0, 10, 4, 2, 5, 1, 0.1f), 4);
		Assert.Equal(-0.6f, MathTool.springSmooth(0, 10, 12, 0, 6, 1, 0.1f), 4);
		Vector2 speed = MathTool.SpringSmooth(Vector2.zero, new Vector2(0, 10), new Vector2(0, 4), new Vector2(0, 2), 5, 1, 0.1f);
		Assert.Equal(0, speed.x);
		Assert.Equal(2.4f, speed.y, 4);
	}
}
