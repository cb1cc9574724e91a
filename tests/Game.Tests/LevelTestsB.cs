using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Levels 3 to 5: each test builds what the level's manager indexes, lets the 2 s ad
/// fallback open board 0, plays the tasks with the finger and reads the book and the level's end.</summary>
public class LevelTestsB : Scene {
	static MAction[] Acts(int n, string name) {
		return Enumerable.Range(0, n).Select(i => (MAction)Delay(0.1f, name + i)).ToArray();
	}

	static Transform At(float x, float y, string name = "spot") {
		Transform t = Make<Transform>(name);
		t.position = new Vector3(x, y, 0);
		return t;
	}

	static Transform[] Row(int n, float x, float y) {
		return Enumerable.Range(0, n).Select(i => At(x + i, y)).ToArray();
	}

	static MPrompt Prompt(string name) {
		MPrompt prompt = Make<SpriteRenderer>(name).gameObject.AddComponent<MPrompt>();
		prompt._moveDiss = new[] { Vector2.one };
		prompt._moveUnitTime = 1;
		return prompt;
	}

	/// <summary>The level's manager on the main camera, disabled until Begin so that it starts
	/// after the scene's other objects, with the finish node, a book of `rewards` spots, `boards`
	/// boards (those in `first` with a first open action), actions, objects (hidden), particles.</summary>
	static T Level<T>(int rewards, int boards, int actions, int objs, int particles, params int[] first) where T : MSenceManager {
		T m = Make<Camera>("Main Camera").gameObject.AddComponent<T>();
		m.enabled = false;
		AudioSource audio = m._audioPlayer = m._audioUIPLayer = m.gameObject.AddComponent<AudioSource>();
		m._finishNode = Finish();
		MBookBoard book = m._bookBoard = Board<MBookBoard>("book");
		book._masks = Many<Transform>(rewards, "mask");
		book._openBtn = Make<Button>("book button");
		book._audioPlayer = book._audioUIPlayer = audio;
		m._homeBtn = Make<Button>("home");
		m._globalPrompt = Prompt("prompt");
		m._mengheiEnter = Delay(0.1f, "dim in");
		m._mengheiOut = Delay(0.1f, "dim out");
		m._UIBtnEnter = Delay(0.1f, "buttons in");
		m._bookEnterAction = Delay(0.1f, "book in");
		m._UIActions = Acts(actions, "ui");
		m._objs = Many<Image>(objs, "obj").Select(o => o.transform).ToArray();
		foreach (Transform o in m._objs) {
			o.localScale = Vector3.zero;
		}
		m._particles = Many<ParticleSystem>(particles, "particle");
		m._finishParticle = Make<ParticleSystem>("finish particle");
		m._sounds = new AudioClip[7];
		m._boards = new MBoard[boards];
		for (int i = 0; i < boards; i++) {
			Room<MBoard>(m, i, first.Contains(i));
		}
		return m;
	}

	/// <summary>Board i of the level, its close button off until it opens.</summary>
	static T Room<T>(MSenceManager m, int i, bool first) where T : MBoard {
		T board = Board<T>("board" + i);
		if (first) {
			board._firstOpenAction = Delay(0.1f, "board" + i + " first open");
		}
		board._closeBtn = Make<Button>("board" + i + " close");
		board._closeBtn.enabled = false;
		board._audioPlayer = board._audioUIPlayer = m._audioPlayer;
		return (T)(m._boards[i] = board);
	}

	/// <summary>A tool going back to where it stands, one target 20 above (two side by side for a
	/// multi-target tool, each with an action).</summary>
	static MDragObj Tool(MSenceManager m, Type type, float x, float y) {
		MDragObj tool = (MDragObj)At(x, y, type.Name).gameObject.AddComponent(type);
		tool.gameObject.AddComponent<Image>();
		tool._audioPlayer = tool._audioUIPlayer = m._audioPlayer;
		tool._isBackToOriginPos = true;
		tool._originPos = new Vector2(x, y);
		if (tool is MDragForPosObj one) {
			one._target = At(x, y + 20);
			one._targetSize = Vector2.one;
		}
		if (tool is MDragForPossObj many) {
			many._targets = Row(2, x, y + 20);
			many._targetSizes = new[] { Vector2.one, Vector2.one };
			many._targetActions = Acts(2, "fix");
		}
		return tool;
	}

	static MDragObj[] Tools(MSenceManager m, params Type[] types) {
		return m._drags = types.Select((t, i) => t == null ? null : Tool(m, t, 4 * i, -10)).ToArray();
	}

	static Vector2[] Targets(MDragObj tool) {
		Transform[] targets = tool is MDragForPossObj many ? many._targets : new[] { ((MDragForPosObj)tool)._target };
		return targets.Select(t => (Vector2)t.position).ToArray();
	}

	/// <summary>Presses the tool, drags it through the points, lifts the finger, runs on.</summary>
	static void Play(Component tool, float seconds, params Vector2[] path) {
		Host.Press(tool);
		foreach (Vector2 point in path) {
			Host.Drag(point);
		}
		Host.Release(path.Last());
		Host.Run(seconds);
	}

	static string Ticks(MSenceManager m) {
		FieldInfo done = typeof(MBookBoard).GetField("_isFixeds", BindingFlags.NonPublic | BindingFlags.Instance);
		return string.Concat(((bool[])done.GetValue(m._bookBoard)).Select(d => d ? 1 : 0));
	}

	/// <summary>Starts the scene's objects, then the manager (its init replaces callbacks the boards
	/// set in their Start); no ad answers, so board 0 opens after 2 s, and is closed.</summary>
	static void Begin(MSenceManager m) {
		Host.Frame(0);
		m.enabled = true;
		OpenFirstBoard(m);
	}

	[Fact]
	public void F8_Level3CandlesDinnerDrag6AndWoundEndOnTheMap() {
		Png("dinner2", "wound2");
		PlayerPrefs.SetInt("allUnLocked", 1);
		MSceneLevel3 m = Level<MSceneLevel3>(5, 7, 18, 11, 8, 1, 2);
		m._spineAnims = Many<SkeletonAnimation>(1, "spine");
		m._prompts = new[] { Prompt("paper prompt") };
		m._btns = Many<Button>(6, "button");
		m._touchObjs = Many<MTouchForAction>(3, "touch");
		m._touchObjs[1].gameObject.AddComponent<Image>();
		m._touchObjs[0]._action = m._UIActions[1];
		m._touchObjs[1]._action = m._UIActions[8];
		m._touchObjs[2]._action = m._UIActions[0];
		m._paperDrag = Many<MDragNoMove>(3, "paper");
		foreach (MDragNoMove paper in m._paperDrag) {
			paper._target = At(-20, 0);
			paper._targetSize = Vector2.one;
		}
		MDragObj[] d = Tools(m, typeof(MDragForCandle), null, typeof(MDragForPosObj), typeof(MDragForPosObj),
			typeof(MDragChangeSpriteMulti), typeof(MDragForPossObj), typeof(MDragForPosObj));
		MDragForCandle match = (MDragForCandle)d[0];
		match._dragSprite = new Sprite();
		match._marchBox = At(-5, 0);
		match._marchSize = Vector2.one;
		match._candles = Row(3, -5, 5);
		match._candleSizes = new[] { Vector2.one, Vector2.one, Vector2.one };
		match._candleAction = Acts(3, "candle");
		match._fireParticle = Make<ParticleSystem>("fire");
		match._candlePrompt = Prompt("candle prompt");
		match._releaseBeginAction = match.gameObject.AddComponent<MDelayAction>();
		MDragChangeSpriteMulti cream = (MDragChangeSpriteMulti)d[4];
		cream._picPaths = new[] { "wound1.png", "wound2.png" };
		cream._image = m._objs[5].GetComponent<Image>();
		cream._replaceActions = Acts(2, "cream");
		cream._prompts = new[] { Prompt("cream prompt") };
		cream._promptPoss = new Vector2[1];
		cream._timePerChange = 0.1f;
		d[5]._promptPoss = new Vector2[1];
		m._objs[3].gameObject.AddComponent<MSpriteCanChange>().path = "dinner";
		MPointsBoard cake = Room<MPointsBoard>(m, 3, true);
		cake._points = new[] { At(-10, 0) };
		cake._diss = new[] { Vector2.one };
		cake._needFixedCount = 1;
		MCollectBoard table = Room<MCollectBoard>(m, 5, false);
		table._pieceOriginPoss = Row(8, 20, 0);
		table._pieceTargetPoss = Row(8, 20, 5);
		table._collectedDis = Vector2.one;
		table._pieceFixedParticle = Make<ParticleSystem>("piece particle");
		table._brokenTime = table._collectTime = 0.2f;
		m._dinnerPieces_2 = Enumerable.Range(0, 8).Select(i => (MDragForPosObj)Tool(m, typeof(MDragForPosObj), 20 + i, -5)).ToArray();
		m._board5PiecePOss = Row(8, 20, -3);
		m._boards[6]._openBtn = Make<Button>("wound");
		m._boards[6]._dragObjs = new[] { d[3] };
		Begin(m);
		// Candles: board 2 opens from board 1; the lit match gives reward 1, closing gives 0.
		Host.Click(m._touchObjs[2]);
		Host.Run(1);
		Play(match, 1, match._marchBox.position, match._candles[0].position, match._candles[1].position, match._candles[2].position);
		Assert.True(m._particles[3].isPlaying);
		Host.Click(m._boards[2]._closeBtn);
		Host.Run(1);
		Assert.Equal("11000", Ticks(m));
		// Dinner set 2: its pieces go to board 5, opened by tool 2, and are collected: reward 3.
		Host.Click(m._btns[3]);
		Play(d[2], 1.5f, Targets(d[2]));
		for (int i = 0; i < 8; i++) {
			Play(m._dinnerPieces_2[i], 0, table._pieceTargetPoss[i].position);
		}
		Host.Run(3.5f);
		Assert.Equal("11010", Ticks(m));
		Assert.Equal(new Rect(0, 0, 1, 1), m._objs[3].GetComponent<Image>().sprite.rect);
		// Board 3 done reveals tool 6, whose task gives reward 2 after 6.5 s.
		Host.Click(m._touchObjs[0]);
		Host.Run(0.5f);
		Play(cake, 2.5f, cake._points[0].position);
		Play(d[6], 6.4f, Targets(d[6]));
		Assert.Equal("11010", Ticks(m));
		Host.Run(0.2f);
		Assert.Equal("11110", Ticks(m));
		// Wound care: tools 3, 4 (twice), 5 (two targets), then three papers and the last touch.
		Host.Click(m._boards[6]._openBtn);
		Host.Run(0.5f);
		Play(d[3], 4.5f, Targets(d[3]));
		Play(d[4], 1, Targets(d[4]));
		Play(d[4], 1, Targets(d[4]));
		Assert.Equal(new Rect(0, 0, 1, 1), cream._image.sprite.rect);
		Play(d[5], 1, Targets(d[5])[0]);
		Play(d[5], 1, Targets(d[5])[1]);
		foreach (MDragNoMove paper in m._paperDrag) {
			Host.Click(m._touchObjs[1]);
			Host.Run(0.3f);
			Play(paper, 0.3f, paper._target.position);
		}
		Assert.Equal(1, m._objs[9].localScale.x);
		Host.Click(m._touchObjs[1]);
		Host.Run(2.3f);
		Assert.Equal("11111", Ticks(m));
		Host.Run(2.8f);
		Assert.Empty(m._finishNode._bat_1.state.tracks);
		Host.Run(6.4f);
		Assert.Equal("map", Host.scene);
	}

	/// <summary>Level 4's manager with the person action and the six tools its init indexes, tool 4
	/// scaling in one stroke.</summary>
	static MSceneLevel4 Level4() {
		MSceneLevel4 m = Level<MSceneLevel4>(5, 3, 1, 1, 1, 1);
		m._personActions = Acts(1, "person");
		MDragObj[] d = Tools(m, typeof(MDragForPosObj), typeof(MDragForPosObj), typeof(MDragForPossObj),
			typeof(MDragForPosObj), typeof(MDragForPossObj), typeof(MDragForPossObj));
		MScaleSpringAction[] springs = Many<MScaleSpringAction>(2, "spring");
		foreach (MScaleSpringAction spring in springs) {
			spring._duringTime = 0.1f;
		}
		((MDragForPossObj)d[4])._targetActions = springs;
		return m;
	}

	[Theory, InlineData(4), InlineData(5)]
	public void LevelLeftWhileItsAdShowsLetsGoOfItsHandlers(int level) {
		MSenceManager m = level == 4 ? Level4() : Level<MSceneLevel5>(1, 1, 1, 3, 0);
		Host.Frame(0);
		m.enabled = true;
		LeaveWhileTheAdShows(m, AdType.Rewarded);
	}

	[Fact]
	public void F9_Level4ToolsGiveTheirRewardsThenThePriceBox() {
		MSceneLevel4 m = Level4();
		MDragObj[] d = m._drags;
		m._boards[1]._dragObjs = d.Take(5).ToArray();
		d[5].transform.localScale = Vector3.zero;
		MPriceBoxBoard box = m._priceBox = Board<MPriceBoxBoard>("price box");
		box._boxs = Many<Button>(2, "box").Select(b => b.transform).ToArray();
		m._priceBoxBtnScaleAction = Delay(0.1f);
		int opened = 0;
		box._onOpenCallfunc = i => opened++;
		Begin(m);
		Play(d[0], 1, Targets(d[0]));
		Play(d[1], 1, Targets(d[1]));
		Assert.Equal("11000", Ticks(m));
		// Tool 2 goes back after each target; its second gives reward 3.
		Play(d[2], 1, Targets(d[2])[0]);
		Assert.Equal("11000", Ticks(m));
		Play(d[2], 1, Targets(d[2])[1]);
		Play(d[3], 1, Targets(d[3]));
		Assert.Equal("11011", Ticks(m));
		// Tool 4 in one stroke hides itself and brings tool 5, whose targets give reward 2.
		Play(d[4], 1, Targets(d[4]));
		Assert.Equal(0, d[4].transform.localScale.x);
		Assert.True(d[5].transform.localScale.x > 0.5f);
		Play(d[5], 1, Targets(d[5]));
		Assert.Equal("11111", Ticks(m));
		Host.Run(2.3f);
		Assert.Equal(0, opened);
		Host.Run(0.4f);
		Assert.Equal(1, opened);
		Assert.Null(Host.scene);
	}

	[Fact]
	public void F10_Level5ShowsItsPicturesThenTheMap() {
		MSceneLevel5 m = Level<MSceneLevel5>(1, 1, 1, 3, 0);
		Begin(m);
		Assert.Equal(new[] { 1f, 1f, 0f }, m._objs.Select(o => o.localScale.x));
		Host.Run(2.5f);
		Assert.Equal(new[] { 1f, 0f, 1f }, m._objs.Select(o => o.localScale.x));
		Host.Run(6.5f);
		Assert.Null(Host.scene);
		Host.Run(0.5f);
		Assert.Equal("map", Host.scene);
	}
}
