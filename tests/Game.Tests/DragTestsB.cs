/*
 * Plays the pointer-driven drag and touch components through Host presses, drags and releases. It
 * checks their callbacks, actions and positions. The constructor gives each test a scene manager
 * with a global prompt and a short _mengheiEnter action. Tool builds an MDragObj on an Image,
 * Piece builds an MDragable, Area adds one target, and Pos adds a list of targets with half-unit
 * fix distances. Grab and To wrap the pointer steps, so each step's assertions see the frame that
 * follows it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs C9 to C16: the player's drag and touch tools, through the pointer.</summary>
public class DragTestsB : Scene {
	/// <summary>
	/// xunit builds a new instance for each test, so each test gets its own manager setup.
	/// </summary>
	public DragTestsB() {
		MSceneLoadding1 manager = Manager();
		manager._globalPrompt = Prompt("global prompt");
		manager._mengheiEnter = Delay(0.1f, "menghei");
	}

	static MPrompt Prompt(string name) {
		MPrompt prompt = Make<SpriteRenderer>(name).gameObject.AddComponent<MPrompt>();
		// The prompt gets one move step of (1, 1).
		prompt._moveDiss = new[] { Vector2.one };
		return prompt;
	}

	static Transform At(float x, float y) {
		Transform t = Make<Transform>("target");
		t.position = new Vector3(x, y, 0);
		return t;
	}

	/// <summary>A grabbable MDragObj tool at (0, 0) with its sound sources.</summary>
	static T Tool<T>() where T : MDragObj {
		T tool = Make<Image>("tool").gameObject.AddComponent<T>();
		// Both audio fields point at one AudioSource added to the tool.
		tool._audioUIPlayer = tool._audioPlayer = tool.gameObject.AddComponent<AudioSource>();
		tool._dragEnabled = true;
		return tool;
	}

	/// <summary>An enabled MDragable piece at (0, 0) under a parent (a grab reparents it).</summary>
	static T Piece<T>() where T : MDragable {
		T piece = Make<T>("piece", Make<Transform>("board"));
		piece._audioUIPlayer = piece._audioPlayer = piece.gameObject.AddComponent<AudioSource>();
		piece._enabled = true;
		return piece;
	}

	static T Area<T>() where T : MDragRorAreaObj {
		T tool = Tool<T>();
		// One target at (3, 0) of size 1. To(3, 0) lands on it, while To(1, 0) is 2 away.
		tool._targets = new[] { At(3, 0) };
		tool._targetSizes = new[] { Vector2.one };
		return tool;
	}

	static T Pos<T>(params Transform[] targets) where T : MDragToPos {
		T piece = Piece<T>();
		piece._target = targets;
		// Every target gets the same fix distance of (0.5, 0.5).
		piece._fixedDis = targets.Select(t => Vector2.one * 0.5f).ToArray();
		return piece;
	}

	/// <summary>Presses the tool where it stands and waits for its pick-up to end.</summary>
	static void Grab(Component tool) {
		// A 1/60 s frame runs before the press, and 0.3 s runs after it. A pick-up longer than 0.3
		// s, as in C13 and C14, is still running when Grab returns.
		Host.Frame(1 / 60f);
		Host.Press(tool);
		Host.Run(0.3f);
	}

	static void To(float x, float y) {
		Host.Drag(new Vector2(x, y));
		// Each drag is followed by a 1/60 s frame.
		Host.Frame(1 / 60f);
	}

	[Fact]
	public void C9_FreeDragToBrushErasesWhereTheToolGoes() {
		MFreeDragToBrush tool = Piece<MFreeDragToBrush>();
		tool._painterCanvas = Make<RenderTexturePainter>("painter");
		tool._centerPoint = At(0, 0);
		tool._pointSize = new Vector2(10, 10);
		// While disabled the brush leaves no strokes when dragged. Once enabled, the drag to (1,
		// 1) and the release at (2, 2) each leave one erasing stroke at that point.
		tool.setDisble();
		Grab(tool);
		To(1, 1);
		Assert.Empty(tool._painterCanvas.strokes);
		tool.setEnable();
		Grab(tool);
		To(1, 1);
		Host.Release(new Vector2(2, 2));
		Assert.Equal(new[] { new Vector3(1, 1, 0), new Vector3(2, 2, 0) }, tool._painterCanvas.strokes.Select(s => s.position));
		Assert.All(tool._painterCanvas.strokes, s => Assert.True(s.erase));
	}

	[Fact]
	public void C10_CandlesLightOnlyAfterTheMatchBox() {
		MDragForCandle match = Tool<MDragForCandle>();
		match._marchBox = At(5, 0);
		match._marchSize = Vector2.one;
		match._candles = new[] { At(0, 5), At(2, 5) };
		match._candleSizes = new[] { Vector2.one, Vector2.one };
		match._candleAction = new MAction[] { Delay(1, "candle 0"), Delay(1, "candle 1") };
		match._fireParticle = Make<ParticleSystem>("fire");
		match._candlePrompt = Prompt("candle prompt");
		int lit = 0;
		match._dragToPosCallfunc = id => lit++;
		// Candle 0 at (0, 5) does not light before the match box. Touching the box at (5, 0)
		// starts the fire particle.
		Grab(match);
		To(0, 5);
		Assert.False(match._candleAction[0].isAction());
		To(5, 0);
		Assert.True(match._fireParticle.isPlaying);
		// Relighting candle 0 leaves the count at 0. The callback runs once only after candle 1
		// lights too.
		To(0, 5);
		Assert.Equal(0, lit);
		To(2, 5);
		Assert.True(match._candleAction[0].isAction() && match._candleAction[1].isAction());
		Assert.Equal(1, lit);
	}

	[Fact]
	public void C11_AreasCallBackRunTheTargetActionOrSwapBoards() {
		MDragRorAreaObj area = Area<MDragRorAreaObj>();
		int called = 0;
		area._dragToPosCallfunc = id => called++;
		MDragAreaForAction plain = Area<MDragAreaForAction>();
		plain._targetAction = Delay(1, "target");
		MDragAreaForAction withSelf = Area<MDragAreaForAction>();
		withSelf._selfAction = Delay(0.2f, "self");
		withSelf._targetAction = Delay(1, "target after self");
		MDragAreaForBoardObj boards = Area<MDragAreaForBoardObj>();
		boards._selfBoard = Board<MBoard>("self");
		boards._selfBoard._closeAction = Delay(1, "close");
		boards._targetBoard = Board<MBoard>("other");
		boards._targetBoard._openAction = Delay(1, "open");
		// The plain area calls back at its target (3, 0), not at (1, 0), which is 2 away.
		Grab(area);
		To(1, 0);
		Assert.Equal(0, called);
		To(3, 0);
		Assert.Equal(1, called);
		Host.Release(new Vector2(3, 0));
		Grab(plain);
		To(3, 0);
		Assert.True(plain._targetAction.isAction());
		// withSelf runs its 0.2 s self action first. Its target action has not started at the
		// target but has 0.3 s later.
		Grab(withSelf);
		To(3, 0);
		Assert.False(withSelf._targetAction.isAction());
		Host.Run(0.3f);
		Assert.True(withSelf._targetAction.isAction());
		// The board area closes its own board first. The other board's open action starts only in
		// the second second, after the 1 s close action.
		Grab(boards);
		To(3, 0);
		Host.Run(1);
		Assert.True(boards._selfBoard._closeAction.isAction());
		Assert.False(boards._targetBoard._openAction.isAction());
		Host.Run(1);
		Assert.True(boards._targetBoard._openAction.isAction());
	}

	[Fact]
	public void C12_DragNoMoveCallsOnceAndMovesNothing() {
		// Made directly rather than through Tool, so no audio sources or _dragEnabled are set.
		MDragNoMove tool = Make<MDragNoMove>("tool");
		tool._target = At(2, 0);
		tool._targetSize = Vector2.one;
		int called = 0;
		tool._dragCallfunc = () => called++;
		Host.Press(tool);
		// (0.5, 0) is 1.5 from the target at (2, 0), so nothing is called.
		To(0.5f, 0);
		Assert.Equal(0, called);
		// Passing (2.5, 0), then (2, 0), then releasing calls _dragCallfunc once, and the tool
		// stays at the origin.
		To(2.5f, 0);
		To(2, 0);
		Host.Release(new Vector2(2, 0));
		Assert.Equal(1, called);
		Assert.Equal(Vector3.zero, tool.transform.position);
	}

	[Fact]
	public void C13_PiecesFixCleanAddWaitAndOpenALayer() {
		MDragToPos piece = Pos<MDragToPos>(At(3, 0), At(0, 3));
		piece._overAction = Delay(1, "over");
		int all = 0;
		// all counts calls of _allFixedCallfunc; it stays 0 until every one of the piece's targets
		// is fixed.
		piece._allFixedCallfunc = d => all++;
		MCleanTool fade = Pos<MCleanTool>(At(3, 0));
		// The fade tool fades this Image on its target; _neededCount 2 takes two rubs to reach
		// alpha 0.
		Image spot = fade._target[0].gameObject.AddComponent<Image>();
		fade._neededCount = new[] { 2 };
		fade._cleanTime = new[] { 0.1f };
		MCleanTool shrink = Pos<MCleanTool>(At(3, 0));
		// CM_scale makes the clean shrink the target instead of fading it.
		shrink._cleanMode = MCleanTool.CleanMode.CM_scale;
		shrink._neededCount = new[] { 1 };
		shrink._cleanTime = new[] { 0.1f };
		MAddThingTool add = Pos<MAddThingTool>(At(3, 0));
		add._addTime = new[] { 0.1f };
		// The add tool's target starts at scale zero and grows when fixed.
		add._target[0].localScale = Vector3.zero;
		MDragForWait wait = Pos<MDragForWait>(At(3, 0));
		wait._fixedAction = new MAction[] { Delay(0.1f, "fixed") };
		wait._resumeAction = Delay(0.1f, "resume");
		// The waiting piece owns a nested piece with its own target at (0, 3).
		wait._dragToPos = new[] { Pos<MDragToPos>(At(0, 3)) };
		MLayer layer = Make<MLayer>("layer");
		layer._enterAction = Delay(0.1f, "enter");
		layer._outAction = Delay(0.1f, "out");
		int opened = 0;
		// opened counts the starts of the layer's enter action.
		layer._enterAction._startCallFunc = () => opened++;
		MDragForALayer forLayer = Pos<MDragForALayer>(At(3, 0));
		forLayer._layer = layer;

		// A release away from the targets fixes nothing; the piece comes back and can be grabbed again.
		Grab(piece);
		To(1, 1);
		Host.Release(new Vector2(1, 1));
		Host.Run(0.6f);
		Grab(piece);
		// Fixing (3, 0) alone leaves all at 0. Fixing (0, 3) too makes it 1 and starts
		// _overAction.
		To(3, 0);
		Assert.Equal(0, all);
		To(0, 3);
		Assert.Equal(1, all);
		Assert.True(piece._overAction.isAction());

		// With a pickup animation the piece follows only after it; a tap during it leaves the piece home.
		MDragToPos lifted = Pos<MDragToPos>(At(3, 0));
		// The 0.8 s pick-up outlasts Grab's 0.3 s wait, so the first drag leaves the piece at
		// zero. After 0.6 s more (0.9 s in all) the next drag moves it to (3, 0).
		lifted._dragAction = Delay(0.8f, "pickup");
		Grab(lifted);
		To(3, 0);
		Assert.Equal(Vector3.zero, lifted.transform.position);
		Host.Run(0.6f);
		To(3, 0);
		Assert.Equal(new Vector3(3, 0, 0), lifted.transform.position);
		Host.Release(new Vector2(3, 0));
		Host.Run(0.6f);
		Host.Press(lifted.gameObject, new Vector2(1, 1));
		Host.Release(new Vector2(1, 1));
		Host.Run(1);
		Assert.Equal(Vector3.zero, lifted.transform.position);

		// Each rub with 0.1 s clean time lowers the Image alpha, from 1 to 0.5, then to 0 on the
		// second rub.
		Grab(fade);
		To(3, 0);
		Host.Run(0.2f);
		Assert.Equal(0.5f, spot.color.a, 3);
		To(3, 0);
		Host.Run(0.2f);
		Assert.Equal(0, spot.color.a, 3);
		// shrink needs one rub to scale its target to zero. add grows its target from zero to a
		// scale x between 0.8 and 1 within 0.2 s.
		Grab(shrink);
		To(3, 0);
		Host.Run(0.2f);
		Assert.Equal(Vector3.zero, shrink._target[0].localScale);
		Grab(add);
		To(3, 0);
		Host.Run(0.2f);
		Assert.InRange(add._target[0].localScale.x, 0.8f, 1);

		// The waiting piece runs its action and goes home; its nested piece's fixing fixes its spot.
		Grab(wait);
		To(3, 0);
		Assert.True(wait._fixedAction[0].isAction());
		Assert.Equal(Vector3.zero, wait.transform.position);
		Grab(wait._dragToPos[0]);
		To(0, 3);
		Assert.True(wait._resumeAction.isAction());
		// Grabbing the waiting piece again and reaching (3, 0) does not start its fixed action
		// again.
		Grab(wait);
		To(3, 0);
		Assert.False(wait._fixedAction[0].isAction());

		// The layer opens after the piece's wander; its success closes it and fixes the spot.
		Grab(forLayer);
		To(3, 0);
		Host.Run(3);
		Assert.Equal(1, opened);
		// The layer's success callback is called directly with the layer's index. After 0.2 s
		// forLayer is enabled again, and a second visit does not open the layer again.
		layer._successedCallfunc(layer.getIndex());
		Host.Run(0.2f);
		Assert.True(forLayer._enabled);
		Grab(forLayer);
		To(3, 0);
		Host.Run(3);
		Assert.Equal(1, opened);
	}

	[Fact]
	public void C14_TouchToAreaPlaysEachActionInTurnThenCallsBack() {
		MTouchToArea piece = Piece<MTouchToArea>();
		piece._areaPoint = new[] { At(3, 0), At(0, 3) };
		piece._dis = new[] { Vector2.one * 0.5f, Vector2.one * 0.5f };
		piece._fixedAction = new MAction[] { Delay(0.2f, "first"), Delay(0.2f, "second") };
		int all = 0;
		piece._allFixedCallfunc = d => all++;
		// Actions play in turn, not by point. After touching both points only the first has
		// started; touching again once it ends starts the second, and the all-fixed callback runs
		// once.
		Grab(piece);
		To(3, 0);
		To(0, 3);
		Assert.True(piece._fixedAction[0].isAction());
		Assert.False(piece._fixedAction[1].isAction());
		Host.Run(0.3f);
		To(0, 3);
		Assert.True(piece._fixedAction[1].isAction());
		Assert.Equal(1, all);
		// With a pick-up action the piece rubs nothing until it ends.
		MTouchToArea lifted = Piece<MTouchToArea>();
		lifted._areaPoint = new[] { At(3, 0) };
		lifted._dis = new[] { Vector2.one * 0.5f };
		lifted._fixedAction = new MAction[] { Delay(0.2f, "rub") };
		lifted._dragAction = Delay(0.5f, "pickup");
		// The 0.5 s pick-up outlasts Grab's 0.3 s, so the first touch starts nothing. After 0.5 s
		// more the same touch starts the rub action.
		Grab(lifted);
		To(3, 0);
		Assert.False(lifted._fixedAction[0].isAction());
		Host.Run(0.5f);
		To(3, 0);
		Assert.True(lifted._fixedAction[0].isAction());
	}

	[Fact]
	public void C15_FreeDragFollowsInsideItsBoxAndDropsOutside() {
		MFreeDrag piece = Piece<MFreeDrag>();
		piece._centerPoint = At(0, 0);
		piece._pointSize = new Vector2(4, 2);
		Grab(piece);
		// Inside the box of size (4, 2) around (0, 0), the piece sits exactly at the pointer.
		// Released at (3, 0), it is destroyed 0.6 s later.
		To(0.5f, 0.2f);
		Assert.Equal(new Vector3(0.5f, 0.2f, 0), piece.transform.position);
		To(3, 0);
		Host.Release(new Vector2(3, 0));
		Host.Run(0.6f);
		Assert.True(piece == null);
	}

	[Fact]
	public void C16_TouchesOpenTheLayerRunTheActionTintAndScroll() {
		MLayer layer = Make<MLayer>("layer");
		layer._enterAction = Delay(0.1f, "enter");
		layer._outAction = Delay(0.1f, "out");
		int opened = 0;
		layer._enterAction._startCallFunc = () => opened++;
		MTouchForLayer forLayer = Piece<MTouchForLayer>();
		forLayer._layer = layer;
		forLayer._firstAction = Delay(0.2f, "first");
		forLayer._secondAcion = Delay(0.2f, "second");
		MTouchForAction off = Make<MTouchForAction>("off");
		off._action = Delay(1, "off action");
		off._touchEnabled = false;
		MTouchForAction on = Make<MTouchForAction>("on");
		on._action = Delay(1, "on action");
		int bought = 0;
		MTouchPurchse buy = Make<Image>("buy").gameObject.AddComponent<MTouchPurchse>();
		buy._touchCallfunc = () => bought++;
		ScrollBtn scroll = Make<ScrollBtn>("scroll");
		scroll._scrollView = Make<Transform>("view");
		scroll._speed = new Vector2(0, 200);
		Host.Frame(1 / 60f);

		// The finger lifts before the first action ends, so the layer opens as the second one ends.
		Host.Click(forLayer);
		Host.Run(0.3f);
		Assert.Equal(0, opened);
		Host.Run(0.2f);
		Assert.Equal(1, opened);
		// off has _touchEnabled false, so clicking it starts nothing, while clicking on starts its
		// action.
		Host.Click(off);
		Host.Click(on);
		Assert.False(off._action.isAction());
		Assert.True(on._action.isAction());
		// Pressing the purchase button tints its Image to half grey at half alpha and calls back
		// once. By the end of the scroll steps its alpha is 0.
		Host.Press(buy);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), buy.GetComponent<Image>().color);
		Assert.Equal(1, bought);
		// Holding the scroll button 0.5 s, then releasing and waiting 0.5 s, leaves the view at y
		// 100. That equals _speed.y 200 times the 0.5 s held.
		Host.Press(scroll);
		Host.Run(0.5f);
		Host.Release(Vector2.zero);
		Host.Run(0.5f);
		Assert.Equal(100, scroll._scrollView.position.y, 1);
		Assert.Equal(0, buy.GetComponent<Image>().color.a);
	}
}
