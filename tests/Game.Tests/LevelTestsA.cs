/*
 * Plays levels 0, 1 and 2 through the pointer and counts rewards by the one-shot sounds on the
 * book's audio source. Level<T> puts a manager on the main camera and fills the arrays it reads
 * with new objects and short Delay actions. Each test then swaps in the tools, boards, layers and
 * pieces its level needs before OpenFirstBoard starts play. Use makes each drag step one call, and
 * Ticks reads the reward count that each step's assertions expect to climb. F5 and F7 end on the
 * map scene, and F6 ends with the price box open.
 */
using System;
using System.Collections.Generic;
using MyPortfolio;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Levels 0 to 2 played as the host would build their scenes.</summary>
public class LevelTestsA : Scene {
	/// <summary>
	/// Set by Level so that Ticks can read the book's audio source.
	/// </summary>
	MBookBoard _book;

	/// <summary>
	/// Builds an array of n items by index; an n of 0 gives an empty array.
	/// </summary>
	static T[] Many<T>(int n, Func<int, T> make) {
		T[] all = new T[n];
		for (int i = 0; i < n; i++) {
			all[i] = make(i);
		}
		return all;
	}

	static Transform At(float x, float y, string name = "point") {
		Transform t = Make<Transform>(name);
		t.position = new Vector3(x, y, 0);
		return t;
	}

	static MPrompt Prompt() {
		MPrompt prompt = Make<MPrompt>("prompt");
		prompt.gameObject.AddComponent<SpriteRenderer>();
		prompt._moveDiss = new[] { Vector2.one };
		prompt._moveUnitTime = 0.1f;
		return prompt;
	}

	/// <summary>
	/// Adds one AudioSource and points both audio fields at it for MDragObj, MDragable and MBoard.
	/// Any other component gets the source without that wiring.
	/// </summary>
	static T Sounding<T>(T c) where T : Component {
		AudioSource audio = c.gameObject.AddComponent<AudioSource>();
		if (c is MDragObj d) {
			d._audioPlayer = d._audioUIPlayer = audio;
		} else if (c is MDragable g) {
			g._audioPlayer = g._audioUIPlayer = audio;
		} else if (c is MBoard b) {
			b._audioPlayer = b._audioUIPlayer = audio;
		}
		return c;
	}

	/// <summary>Tool i stands at (2i, 0), enabled, with its origin where it stands.</summary>
	static T Tool<T>(int i) where T : MDragObj {
		T tool = Sounding(At(2 * i, 0, "tool " + i).gameObject.AddComponent<T>());
		tool._dragEnabled = true;
		tool._originPos = tool.transform.position;
		tool._originScale = tool._dragScale = Vector2.one;
		return tool;
	}

	/// <summary>A single-target tool; its target is at (2i, 5).</summary>
	static MDragObj Pos(int i) {
		MDragForPosObj tool = Tool<MDragForPosObj>(i);
		tool._target = At(2 * i, 5);
		tool._targetSize = Vector2.one;
		return tool;
	}

	/// <summary>A multi-target tool; target k is at (2i, 5 + 2k).</summary>
	static MDragForPossObj Poss(int i, params MAction[] actions) {
		MDragForPossObj tool = Tool<MDragForPossObj>(i);
		tool._targetActions = actions;
		tool._targets = Many(actions.Length, k => At(2 * i, 5 + 2 * k));
		tool._targetSizes = Many(actions.Length, k => Vector2.one);
		return tool;
	}

	/// <summary>A board swept over its one point at (x, 20).</summary>
	static MPointsBoard Points(float x) {
		MPointsBoard board = Board<MPointsBoard>("points");
		board.transform.position = new Vector3(x, 20, 0);
		board._points = new[] { At(x, 20) };
		board._diss = new[] { Vector2.one };
		board._needFixedCount = 1;
		return board;
	}

	/// <summary>A piece on a shelf at (x, -5) whose target is at (x, -10).</summary>
	static T Piece<T>(float x) where T : MDragToPos {
		T piece = Sounding(Make<T>("piece", Make<Transform>("shelf")));
		piece.transform.position = new Vector3(x, -5, 0);
		piece._enabled = true;
		piece._target = new[] { At(x, -10) };
		piece._fixedDis = new[] { Vector2.one };
		piece._originScale = Vector2.one;
		return piece;
	}

	/// <summary>A layer of enter and out actions (each with a same-time action), a close button
	/// and, for a finger layer, one point to tap at (x, 30).</summary>
	static T Layer<T>(float x) where T : MLayer {
		T layer = Make<T>("layer");
		layer._enterAction = Delay(0.1f);
		layer._enterAction._sameTimeAction = Delay(0.1f);
		layer._outAction = Delay(0.1f);
		layer._outAction._sameTimeAction = Delay(0.1f);
		layer._closeBtnClickAction = Delay(0.1f);
		layer._closeBtn = Make<Button>("close");
		// The close button starts disabled; tests read enabled to see that the layer opened.
		layer._closeBtn.enabled = false;
		if (layer is MDoFingerLayer finger) {
			finger._point = new[] { At(x, 30) };
			finger._dis = new[] { Vector2.one };
		}
		return layer;
	}

	/// <summary>The main camera with the level's manager enabled, its finish node, book of five
	/// rewards, price box and the objects it indexes; exceptions in frames are kept.</summary>
	T Level<T>(int boards, int drags, int actions) where T : MSenceManager {
		T m = Make<Camera>("Main Camera").gameObject.AddComponent<T>();
		m._audioPlayer = m.gameObject.AddComponent<AudioSource>();
		m._audioUIPLayer = m.gameObject.AddComponent<AudioSource>();
		m._finishNode = Finish();
		m._globalPrompt = Prompt();
		_book = m._bookBoard = Sounding(Board<MBookBoard>("book"));
		_book._masks = Many(5, i => Make<Transform>("mask"));
		_book._openBtn = Make<Button>("book button");
		m._homeBtn = Make<Button>("home");
		m._mengheiEnter = Delay(0.1f);
		m._mengheiOut = Delay(0.1f);
		m._priceBox = Board<MPriceBoxBoard>("price box");
		m._priceBox._boxs = Many(2, i => Make<Button>("box").transform);
		m._priceBoxBtnScaleAction = Delay(0.1f);
		m._finishParticle = Make<ParticleSystem>("finish particle");
		m._particles = Many(4, i => Make<ParticleSystem>("particle"));
		// Some arrays have fixed lengths: ten sounds, five spine animations, eleven objs and four
		// buttons. Boards, drags and UI actions take their counts from the arguments.
		m._sounds = Many(10, i => new AudioClip());
		m._spineAnims = Many(5, i => Make<SkeletonAnimation>("spine"));
		m._UIActions = Many(actions, i => Delay(0.1f, "ui " + i));
		m._bjActions = Many(6, i => Delay(0.1f));
		m._personActions = Many(4, i => Delay(0.1f));
		m._UIBtnEnter = Delay(0.1f);
		m._bookEnterAction = Delay(0.1f);
		m._prompts = Many(2, i => Prompt());
		m._objs = Many(11, i => Make<Transform>("obj"));
		m._topNode = Make<Transform>("top");
		m._btns = Many(4, i => Make<Button>("button"));
		m._touchObjs = new[] { Make<MTouchForAction>("touch") };
		m._boards = Many(boards, i => Board<MBoard>("board " + i));
		// Each drag starts as a Pos tool, so drag i stands at (2i, 0) with its target at (2i, 5).
		m._drags = Many(drags, Pos);
		return m;
	}

	/// <summary>Gives the board a close button, off until the board opens.</summary>
	static void Closed(MBoard board) {
		board._closeBtn = Make<Button>("close");
		board._closeBtn.enabled = false;
	}

	/// <summary>The player drags an object from where it stands to a point and lets go.</summary>
	static void Use(Component tool, Vector2 to, float after = 1) {
		// The final wait defaults to 1 s; callers pass more where a step runs longer actions.
		Host.Press(tool);
		Host.Run(0.1f);
		Host.Drag(to);
		Host.Release(to);
		Host.Run(after);
	}

	/// <summary>
	/// The cast throws InvalidCastException for a tool that is not an MDragForPosObj.
	/// </summary>
	static Vector2 Target(MDragObj tool) { return ((MDragForPosObj)tool)._target.position; }

	int Ticks() { return _book._audioPlayer.oneShots.Count; }

	[Fact]
	public void F5_Level0ToolsAndBoardsGiveRewardsThenMap() {
		MSceneLevel0 m = Level<MSceneLevel0>(7, 7, 25);
		// Level 0 also needs three conversations, each with an over action and a skip button.
		m.conversations = Many(3, i => Make<MSimpleConversation>("talk"));
		foreach (MSimpleConversation talk in m.conversations) {
			talk._overAction = Delay(0.1f);
			talk._skipBtn = Make<Button>("skip");
		}
		// Each of brow's three target actions scales drag 5 to one, showing it.
		MAction[] showBrush = Many(3, i => Make<MScaleInstantAction>("brush in"));
		foreach (MScaleInstantAction show in showBrush) {
			show._transform = m._drags[5].transform;
			show._targetScale = Vector2.one;
		}
		MDragForPossObj plug = Poss(0, Delay(0.1f)), plug2 = Poss(1, Delay(0.1f)), brow = Poss(4, showBrush);
		// The slots tool's three targets run UI actions 8, 9 and 10.
		MDragForPossObj slots = Poss(2, m._UIActions[8], m._UIActions[9], m._UIActions[10]);
		m._drags[0] = plug;
		m._drags[1] = plug2;
		m._drags[2] = slots;
		m._drags[4] = brow;
		m._drags[5]._releaseAction = Delay(0.1f);
		MPointsBoard b3 = Points(40), b5 = Points(50);
		m._boards[3] = b3;
		m._boards[5] = b5;
		m._touchObjs = new[] { m._touchObjs[0], Make<MTouchForAction>("touch") };
		m._touchObjs[1]._action = m._UIActions[2];
		Array.ForEach(m._boards, Closed);
		PlayerPrefs.SetInt("allUnLocked", 1);

		OpenFirstBoard(m);

		// plug shrinks to scale 0 once used but gives no reward; plug2 gives the first.
		Use(plug, plug._targets[0].position);
		Assert.Equal(0, plug.transform.localScale.x);
		Assert.Equal(0, Ticks());
		Use(plug2, plug2._targets[0].position);
		Assert.Equal(1, Ticks());

		// Each slot drag opens board 5, and sweeping its point closes it. The count reads 1, 1,
		// then 2, so only the third pass adds a reward.
		for (int i = 0; i < 3; i++) {
			Use(slots, slots._targets[i].position);
			Assert.True(b5._closeBtn.enabled);
			Host.Press(b5);
			Host.Drag(b5._points[0].position);
			Host.Run(1);
			Assert.Equal(i < 2 ? 1 : 2, Ticks());
		}

		Use(m._drags[3], Target(m._drags[3]));
		Assert.Equal(3, Ticks());

		// Each brow target hides brow and shows drag 5, and using drag 5 swaps them back. The
		// third pass lifts the count from 3 to 4.
		for (int i = 0; i < 3; i++) {
			Use(brow, brow._targets[i].position);
			Assert.Equal(0, brow.transform.localScale.x);
			Assert.Equal(i < 2 ? 3 : 4, Ticks());
			Assert.Equal(1, m._drags[5].transform.localScale.x);
			Use(m._drags[5], Target(m._drags[5]));
			Assert.Equal(1, brow.transform.localScale.x);
			Assert.Equal(0, m._drags[5].transform.localScale.x);
		}

		// The second touch object runs UI action 2. Sweeping board 3 and waiting 4.5 s leaves
		// spine 3 on lv1standbymode and board 4's close button on.
		Host.Click(m._touchObjs[1]);
		Host.Run(0.5f);
		Host.Press(b3);
		Host.Drag(b3._points[0].position);
		Host.Run(4.5f);
		Assert.Equal("lv1standbymode", m._spineAnims[3].state.tracks[0].animationName);
		Assert.True(m._boards[4]._closeBtn.enabled);

		// The last tool gives the fifth reward, and ten seconds later the scene is map.
		Use(m._drags[6], Target(m._drags[6]), 4);
		Assert.Equal(5, Ticks());
		Host.Run(10);
		Assert.Equal("map", Host.scene);
	}

	[Fact]
	public void F6_Level1ToolsLayersAndBoardsGiveRewardsThenPriceBox() {
		MSceneLevel1 m = Level<MSceneLevel1>(5, 3, 4);
		foreach (MBoard board in m._boards) {
			board._firstOpenAction = Delay(0.1f);
			board._finalCloseAction = Delay(0.1f);
			board._closeBtnClickAction = Delay(0.1f);
			Closed(board);
		}
		MDragForBrushObj brush = Tool<MDragForBrushObj>(2);
		m._drags[2] = brush;
		RenderTexturePainter painter = brush._painterCanvas = Make<RenderTexturePainter>("painter");
		brush._points = new[] { At(4, 5) };
		brush._diss = new[] { Vector2.one };
		// The brush's one point is at (4, 5), where drag 2's Pos target was.
		brush._promptPoss = new[] { Vector2.zero };
		MDragForALayer toCollect = m._dragForaLayer = Piece<MDragForALayer>(10);
		MDragForALayer toLayer = m._dragForaMLayer = Piece<MDragForALayer>(12);
		MTouchForLayer touch = m._touchForLayer = Sounding(Make<MTouchForLayer>("touch layer"));
		touch._enabled = true;
		touch._firstAction = Delay(0.1f);
		touch._secondAcion = Delay(0.1f);
		MDoFingerLayer layer0 = Layer<MDoFingerLayer>(60);
		MLayer layer1 = Layer<MLayer>(0);
		m._layers = new MLayer[] { layer0, layer1 };
		// layer0's success runs UI action 0.
		layer0._successAction = new[] { m._UIActions[0] };
		touch._layer = layer0;
		toLayer._layer = layer1;
		MCollectLayer collect = m.collectLayer = Layer<MCollectLayer>(0);
		toCollect._layer = collect;
		collect._pieces = new MDragToPos[] { Piece<MDragToPos>(80) };
		collect._fixedPosT = new[] { At(80, -20) };
		collect._falledPosT = new[] { At(84, -20) };
		collect._fixedPosDis = Vector2.one;
		collect._prompt = Prompt();
		collect._indexs = new[] { 0 };
		collect._contennerActions = new[] { Delay(0.1f) };
		collect._needTransForm = new[] { Make<Transform>("container") };
		m._objs[0].gameObject.AddComponent<SpriteRenderer>();
		m._touchObjs[0]._action = m._UIActions[1];
		// Touch object 0 runs UI action 1, which chains to UI action 2.
		m._UIActions[1]._nextAction = m._UIActions[2];
		bool priceBox = false;
		m._priceBox._onOpenCallfunc = i => priceBox = true;

		OpenFirstBoard(m);
		Assert.True(m._boards[1]._closeBtn.enabled);

		// Drag 0 is destroyed after use, and board 2 opens.
		Use(m._drags[0], Target(m._drags[0]));
		Assert.True(m._drags[0] == null);
		Assert.True(m._boards[2]._closeBtn.enabled);
		Use(m._drags[1], Target(m._drags[1]));
		// The brush reaches its point and shows the painter's source. Board 3 opens, and closing
		// it gives the first reward.
		Use(brush, brush._points[0].position);
		Assert.True(painter.isShowSource);
		Assert.True(m._boards[3]._closeBtn.enabled);
		Assert.Equal(0, Ticks());
		Host.Click(m._boards[3]._closeBtn);
		Host.Run(0.5f);
		Assert.Equal(1, Ticks());

		// touch opens layer0, and tapping its point at (60, 30) gives the second reward.
		Host.Click(touch);
		Host.Run(0.5f);
		Host.Press(layer0.gameObject, layer0._point[0].position);
		Host.Run(0.5f);
		Assert.Equal(2, Ticks());

		// toLayer opens layer1 within 2.5 s, and closing it gives the third reward.
		Use(toLayer, toLayer._target[0].position, 2.5f);
		Assert.True(layer1._closeBtn.enabled);
		Host.Click(layer1._closeBtn);
		Host.Run(1);
		Assert.Equal(3, Ticks());

		// Touch object 0 opens board 4 through its chained actions, and closing it gives the
		// fourth reward.
		Host.Click(m._touchObjs[0]);
		Host.Run(1);
		Assert.True(m._boards[4]._closeBtn.enabled);
		Host.Click(m._boards[4]._closeBtn);
		Host.Run(1);
		Assert.Equal(4, Ticks());

		// toCollect opens the collect layer, and fixing its piece at (80, -20) gives the fifth
		// reward.
		Use(toCollect, toCollect._target[0].position, 2.5f);
		Use(collect._pieces[0], collect._fixedPosT[0].position, 2.1f);
		Assert.Equal(5, Ticks());
		// After setSceneEnable, toCollect is still disabled.
		m.setSceneEnable();
		Assert.False(toCollect.enabled);
		// The price box opens between 2.8 s and 3.1 s later, and no scene is loaded.
		Host.Run(2.8f);
		Assert.False(priceBox);
		Host.Run(0.3f);
		Assert.True(priceBox);
		Assert.Null(Host.scene);
	}

	/// <summary>
	/// Runs level 0 with a double banner and level 2 with a rewarded ad. Level 0 also gets its
	/// conversations and a three-target drag 4.
	/// </summary>
	[Theory, InlineData(0), InlineData(2)]
	public void LevelLeftWhileItsAdShowsLetsGoOfItsHandlers(int level) {
		MSenceManager m = level == 0 ? Level<MSceneLevel0>(7, 7, 25) : Level<MSceneLevel2>(4, 5, 1);
		if (m is MSceneLevel0 m0) {
			m0.conversations = Many(3, i => Make<MSimpleConversation>("talk"));
			foreach (MSimpleConversation talk in m0.conversations) {
				talk._overAction = Delay(0.1f);
				talk._skipBtn = Make<Button>("skip");
			}
			m._drags[4] = Poss(4, Delay(0.1f), Delay(0.1f), Delay(0.1f));
		}
		m._boards[1]._firstOpenAction = Delay(0.1f);
		LeaveWhileTheAdShows(m, level == 0 ? AdType.AD_TYPE_DOUBLE_BANNER : AdType.rewarded);
	}

	[Fact]
	public void F7_Level2ToolsAndBoardsGiveRewardsThenMap() {
		MSceneLevel2 m = Level<MSceneLevel2>(4, 5, 1);
		m._boards[1]._firstOpenAction = Delay(0.1f);
		MPointsBoard b2 = Points(30);
		m._boards[2] = b2;
		MCollectBoard b3 = Sounding(Board<MCollectBoard>("collect"));
		m._boards[3] = b3;
		b3._openBtn = Make<Button>("open");
		// Break and collect times are 0.1 s. The one piece, Pos(20), stands at (40, 0) with its
		// target at (40, 5), matching the board's origin and target points.
		b3._brokenTime = b3._collectTime = 0.1f;
		b3._pieceOriginPoss = new[] { At(40, 0) };
		b3._pieceTargetPoss = new[] { At(40, 5) };
		b3._pieces = new[] { (MDragForPosObj)Pos(20) };
		b3._pieceFixedParticle = Make<ParticleSystem>("piece particle");
		m._touchObjs[0]._action = m._UIActions[0];
		Array.ForEach(m._boards, Closed);
		PlayerPrefs.SetInt("allUnLocked", 1);

		OpenFirstBoard(m);

		// Drag 0 is destroyed after use. After drag 2 the count is 2 and drag 2 is shrunk to zero.
		Use(m._drags[0], Target(m._drags[0]));
		Assert.True(m._drags[0] == null);
		Use(m._drags[1], Target(m._drags[1]));
		Use(m._drags[2], Target(m._drags[2]));
		Assert.Equal(2, Ticks());
		Assert.Equal(0, m._drags[2].transform.localScale.x);

		// Touch object 0 runs UI action 0, and b2's close button is then on. Sweeping b2 closes it
		// and brings drag 2 back without a reward.
		Host.Click(m._touchObjs[0]);
		Host.Run(0.5f);
		Assert.True(b2._closeBtn.enabled);
		Host.Press(b2);
		Host.Drag(b2._points[0].position);
		Host.Run(1.5f);
		Assert.False(b2._closeBtn.enabled);
		Assert.NotEqual(0, m._drags[2].transform.localScale.x);
		Assert.Equal(2, Ticks());

		Use(m._drags[3], Target(m._drags[3]));
		Use(m._drags[4], Target(m._drags[4]));
		Assert.Equal(4, Ticks());

		// Opening b3 and fixing its piece starts zacflower on spine 0. 3.5 s later the fifth
		// reward comes and zacflower_1 plays.
		Host.Click(b3._openBtn);
		Host.Run(0.5f);
		Use(b3._pieces[0], b3._pieceTargetPoss[0].position);
		Assert.Equal("zacflower", m._spineAnims[0].state.tracks[0].animationName);
		Host.Run(3.5f);
		Assert.Equal(5, Ticks());
		Assert.Equal("zacflower_1", m._spineAnims[0].state.tracks[0].animationName);
		// The scene is still unset 8.5 s on and becomes map within the next 0.6 s.
		Host.Run(8.5f);
		Assert.Null(Host.scene);
		Host.Run(0.6f);
		Assert.Equal("map", Host.scene);
	}
}
