/*
 * Drives the game's boards, layers, conversation and prompt through Host. Each test builds
 * components with Make, wires their serialized fields by hand, runs one Host.Frame, opens the
 * piece, and then presses, drags, releases and clicks through Host while Host.Run steps time.
 * Tests then assert on positions, enabled flags, callback values and whether actions are playing.
 * The static helpers at the top build the shared fixtures: placed transforms, one-move prompts,
 * images, layers with short enter and out delays, and bottles.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTests : Scene {
	/// <summary>
	/// Sets position rather than localPosition, so the point given is a world point even under a
	/// parent, such as the slot under source in the layer test.
	/// </summary>
	static Transform At(float x, float y, string name = "spot", Transform parent = null) {
		Transform t = Make<Transform>(name, parent);
		t.position = new Vector3(x, y, 0);
		return t;
	}

	/// <summary>
	/// Gives the prompt a single move of (2, 0). The prompt test replaces _moveDiss with two moves.
	/// </summary>
	static MPrompt Prompt(string name = "prompt") {
		MPrompt prompt = Make<SpriteRenderer>(name).gameObject.AddComponent<MPrompt>();
		prompt._moveDiss = new[] { new Vector2(2, 0) };
		prompt._moveUnitTime = 0.25f;
		return prompt;
	}

	/// <summary>
	/// Checks a distance under 0.05 for positions reached over time, where frame steps can leave a
	/// small remainder. Positions set at once are checked with Assert.Equal instead.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) {
		Assert.True((expected - actual).magnitude < 0.05f, "expected " + expected + ", was " + actual);
	}

	static readonly Color red = new Color(1, 0, 0, 1);

	/// <summary>
	/// Builds on a RectTransform so the image sits on a UI transform. Bottles and the picture
	/// board's top slots are made this way.
	/// </summary>
	static Image Picture(string name = "picture") {
		return Make<RectTransform>(name).gameObject.AddComponent<Image>();
	}

	/// <summary>
	/// Both the enter and out actions are 0.1 delays. This is why tests run 0.2 after openLayer
	/// before they expect the layer to accept input.
	/// </summary>
	static T Layer<T>(string name = "layer") where T : MLayer {
		T layer = Make<T>(name);
		layer._enterAction = Delay(0.1f, name + " enter");
		layer._outAction = Delay(0.1f, name + " out");
		return layer;
	}

	/// <summary>A draggable bottle: a picture with its drag action and pour animation.</summary>
	static MDragForPosObj Bottle(float x, AudioSource audio) {
		MDragForPosObj bottle = Picture("bottle").gameObject.AddComponent<MDragForPosObj>();
		bottle.gameObject.AddComponent<SkeletonAnimation>();
		bottle.transform.position = new Vector3(x, 0, 0);
		bottle._audioUIPlayer = audio;
		// The water tests later read _dragAction._musicSound to tell which bottles the board asked
		// for. The board must therefore set that sound on some bottles when it opens.
		bottle._dragAction = Delay(0.1f);
		bottle._releaseAction = Delay(0.1f);
		return bottle;
	}

	/// <summary>Presses a piece, waits for its pick-up, drags it to a point and lets go.</summary>
	static void DragTo(Component piece, Vector3 to) {
		// The 0.1 run after Press matches the 0.1 drag action the fixtures give pieces. Drag and
		// Release then use the same world point, so the piece is let go where it was dragged.
		Host.Press(piece);
		Host.Run(0.1f);
		Host.Drag(to);
		Host.Release(to);
	}

	[Fact]
	public void D1_BoardOpensAndClosesThroughItsActions() {
		MSceneLoadding1 manager = Manager();
		manager._homeBtn = Make<Button>("home");
		MBoard board = Board<MBoard>();
		board._boardId = 3;
		board._dragObjs = new[] { Make<MDragObj>("drag") };
		board._btns = new[] { Make<Button>("button") };
		board._closeBtn = Make<Button>("close");
		var calls = new List<string>();
		board._closeCallfunc = i => calls.Add("closed " + i);
		board._closeFailCallfunc = i => calls.Add("failed " + i);
		// Home is switched off by hand further down to check that a failed close leaves it off,
		// while a solved close turns it back on.
		Host.Frame(0.01f);
		board.openBoard();
		// While the open action plays, the drag object, the button and the close button are all
		// expected off. They are back on after 0.2.
		Assert.False(board._dragObjs[0]._dragEnabled || board._btns[0].enabled || board._closeBtn.enabled);
		Host.Run(0.2f);
		Assert.True(board._dragObjs[0]._dragEnabled && board._btns[0].enabled && board._closeBtn.enabled);
		manager._homeBtn.enabled = false;
		Host.Click(board._closeBtn);
		// Clicking close starts _closeAction. After 0.2 the fail callback runs with the board id
		// 3, because the board was never marked solved.
		Assert.True(board._closeAction.isAction());
		Host.Run(0.2f);
		Assert.Equal(new[] { "failed 3" }, calls);
		Assert.False(manager._homeBtn.enabled);

		board.openBoard();
		Host.Run(0.2f);
		// Once setSuccessed is called, the close button turns off as soon as it is clicked, and
		// the close reports "closed 3" instead.
		board.setSuccessed();
		Host.Click(board._closeBtn);
		Assert.False(board._closeBtn.enabled);
		Host.Run(0.2f);
		Assert.Equal("closed 3", calls.Last());
		Assert.True(manager._homeBtn.enabled);

		// A third open without setSuccessed reports failure again, so the solved mark does not
		// carry over to the next open, and the close button stays enabled afterwards.
		board.openBoard();
		Host.Run(0.2f);
		Host.Click(board._closeBtn);
		Host.Run(0.2f);
		Assert.Equal(new[] { "failed 3", "failed 3", "closed 3", "failed 3" }, calls);
		Assert.True(board._closeBtn.enabled);
	}

	[Fact]
	public void D5_CollectBoardPiecesFlyOutAndAreDraggedBackToTheirTargets() {
		Manager()._globalPrompt = Prompt();
		MCollectBoard board = Board<MCollectBoard>();
		board._audioPlayer = Make<AudioSource>("audio");
		board._pieceFixedParticle = Make<ParticleSystem>("particle");
		board._brokenTime = board._collectTime = 0.2f;
		board._collectedDis = Vector2.one;
		board._pieces = new MDragForPosObj[2];
		board._pieceOriginPoss = new Transform[2];
		board._pieceTargetPoss = new Transform[2];
		for (int i = 0; i < 2; i++) {
			board._pieces[i] = Make<MDragForPosObj>("piece");
			board._pieces[i]._audioUIPlayer = board._audioPlayer;
			// Piece i starts at (10 i, -5) and belongs at (10 i, 5). Piece 1 is expected at (10,
			// -5) after the 0.5 run, well away from its target.
			board._pieceOriginPoss[i] = At(10 * i, -5);
			board._pieceTargetPoss[i] = At(10 * i, 5);
		}
		board._boardId = 4;
		int called = 0;
		board._boardCallfunc = i => called += i;
		Host.Frame(0.01f);
		board.openBoard();
		Host.Run(0.5f);
		Near(new Vector3(10, -5, 0), board._pieces[1].transform.position);
		// The drop at (3, 5) lies 3 units along x from the target (0, 5), beyond the one-unit
		// _collectedDis, so piece 0 is expected back at its origin (0, -5).
		DragTo(board._pieces[0], new Vector3(3, 5, 0));
		Host.Run(1);
		Near(new Vector3(0, -5, 0), board._pieces[0].transform.position);
		// An exact drop places piece 0, but with one of two pieces placed _boardCallfunc has not
		// run yet.
		DragTo(board._pieces[0], new Vector3(0, 5, 0));
		Assert.Equal(0, called);
		DragTo(board._pieces[1], new Vector3(10, 5, 0));
		// Placing the last piece calls back at once with the board id 4 and marks the board
		// solved. The piece settles on (10, 5) during the next 2.
		Assert.Equal(4, called);
		Assert.True(board._isSuccessed);
		Host.Run(2);
		Near(new Vector3(10, 5, 0), board._pieces[1].transform.position);
	}

	[Fact]
	public void D6_PointsBoardCountsOnlyDragsOverEveryPoint() {
		Manager();
		MPointsBoard board = Board<MPointsBoard>();
		// The two points lie 5 apart with one-unit areas. Both must be fixed, and each touch takes
		// 0.2.
		board._points = new[] { At(0, 0), At(5, 0) };
		board._diss = new[] { Vector2.one, Vector2.one };
		board._needFixedCount = 2;
		board._timePerTouch = 0.2f;
		board._fixedActions = new MAction[] { Delay(1), Delay(1) };
		int called = -1;
		board._boardCallfunc = i => called = i;
		Host.Frame(0.01f);
		board.openBoard();
		Host.Run(0.2f);
		// Presses at the first x, drags through every x in turn (the first one again included) and
		// releases at the last, all on y = 0.
		void sweep(params float[] xs) {
			Host.Press(board.gameObject, new Vector2(xs[0], 0));
			foreach (float x in xs) {
				Host.Drag(new Vector2(x, 0));
			}
			Host.Release(new Vector2(xs.Last(), 0));
		}
		// Point 0 and point 1 are touched in separate strokes here, and the test expects no fixed
		// action from that. Only one stroke over both points counts.
		sweep(0, 2);
		sweep(5);
		Assert.False(board._fixedActions[0].isAction());
		sweep(0, 5);
		Assert.True(board._fixedActions[0].isAction());
		// A second full sweep made at once does not start the second fixed action. The same sweep
		// after 0.3 more does, and that run is the only difference between them.
		sweep(0, 5);
		Assert.False(board._fixedActions[1].isAction());
		Host.Run(0.3f);
		sweep(0, 5);
		Assert.True(board._fixedActions[1].isAction());
		// _boardId is never set in this test, and the callback is expected with 0.
		Assert.Equal(0, called);
	}

	[Fact]
	public void D7_StoryBoardShowsItsCaptionsInTurnThenCloses() {
		Manager();
		MStoryBoard board = Board<MStoryBoard>();
		board._audioPlayer = Make<AudioSource>("audio");
		board._textImages = new[] { Make<Image>("first"), Make<Image>("second") };
		board._showTimes = new[] { 0.5f, 0.5f };
		bool closed = false;
		board._closeFailCallfunc = i => closed = true;
		Host.Frame(0.01f);
		board.openBoard();
		Host.Run(0.3f);
		// Captions are shown through x scale. After 0.3 the first is at 1 and the second at 0,
		// after 0.8 they have swapped, and after 1.3 the close is reported through
		// _closeFailCallfunc.
		Assert.Equal(new[] { 1f, 0 }, board._textImages.Select(i => i.transform.localScale.x));
		Host.Run(0.5f);
		Assert.Equal(new[] { 0, 1f }, board._textImages.Select(i => i.transform.localScale.x));
		Assert.False(closed);
		Host.Run(0.5f);
		Assert.True(closed);
	}

	[Fact]
	public void D8_WaterBoardTakesOnlyTheRequestedBottlesThenTheSpoon() {
		MSceneLoadding1 manager = Manager();
		manager._globalPrompt = Prompt();
		MWaterBoard board = Board<MWaterBoard>();
		AudioSource audio = board._audioPlayer = Make<AudioSource>("audio");
		board._prompt = Prompt();
		board._promptSpoon = Prompt();
		board._target = At(0, 10, "pot");
		board._targetSize = Vector2.one;
		board._dropPoint = At(0, 12);
		board._spoonPoint = At(0, 11);
		MDragForPosObj spoon = board._dragSpoon = Make<MDragForPosObj>("spoon");
		spoon._audioUIPlayer = audio;
		spoon._target = board._target;
		spoon._targetSize = Vector2.one;
		board._spoonAnim = spoon.transform;
		board._waterAction = Delay(1);
		board._penWater = Make<SpriteRenderer>("water");
		board._resultWater = board._water_2 = Make<Image>("result");
		// One particle system fills every particle field, and eight repeated 1-second delays fill
		// the particle action slots.
		board._resultSystem = board._outerSystem1 = board._outerSystem2 = board._bottleParticle = Make<ParticleSystem>();
		board._bottleParticleAction = Delay(1);
		board._waterParicleActions = Enumerable.Repeat<MAction>(Delay(1), 8).ToArray();
		board._waterParticle = Enumerable.Repeat(board._bottleParticle, 8).ToArray();
		board._dragRightSound = new AudioClip();
		// The same three slot images serve as top bottles and top caps. dimmed() counts those
		// whose alpha is below 1.
		board._topBottles = board._topBottleCaps = new[] { Make<Image>("slot").transform, Make<Image>("slot").transform, Make<Image>("slot").transform };
		MDragForPosObj[] bottles = Enumerable.Range(0, 4).Select(i => Bottle(5 * i, audio)).ToArray();
		board._dragObjs = bottles;
		board._bottles = board._bottlesImage = board._bottleCaps = bottles.Select(b => b.transform).ToArray();
		board._outterAnims = bottles.Select(b => b.GetComponent<SkeletonAnimation>()).ToArray();
		// The manager's animations are the four bottle animations plus the first one again.
		manager._spineAnims = board._outterAnims.Append(board._outterAnims[0]).ToArray();
		board._waterColors = Enumerable.Repeat(Color.white, 4).ToArray();
		foreach (MDragForPosObj bottle in bottles) {
			Make<SkeletonAnimation>("stir", spoon.transform);
		}
		int called = 0;
		board._boardId = 2;
		board._boardCallfunc = i => called += i;
		Host.Frame(0.01f);
		board.openBoard();
		Host.Run(0.2f);
		var wanted = bottles.Where(b => b._dragAction._musicSound == board._dragRightSound).ToList();
		int dimmed() { return board._topBottles.Count(t => t.GetComponent<Image>().color.a < 1); }
		// Exactly one bottle lacks the right sound (Single throws otherwise). Dropping it on the
		// pot dims no slot, even after 3.
		DragTo(bottles.Except(wanted).Single(), board._target.position);
		Host.Run(3);
		Assert.Equal(0, dimmed());
		foreach (MDragForPosObj bottle in wanted) {
			// The spoon stays undraggable until every wanted bottle has been poured. Each pour
			// gets 3 to finish, and afterwards all three slots are dimmed.
			Assert.False(spoon._dragEnabled);
			DragTo(bottle, board._target.position);
			Host.Run(3);
		}
		Assert.Equal(3, dimmed());
		DragTo(spoon, board._target.position);
		Host.Run(3);
		// After the spoon drop the callback with id 2 has not run within 3, but it has run by 4.
		Assert.Equal(0, called);
		Host.Run(1);
		Assert.Equal(2, called);
	}

	[Fact]
	public void D8_WaterPicBoardTakesTheRequestedBottlesThenTheSpoonAndCloses() {
		MSceneLoadding1 manager = Manager();
		manager._globalPrompt = Prompt();
		MWaterPicBoard board = Board<MWaterPicBoard>();
		AudioSource audio = board._audioPlayer = Make<AudioSource>("audio");
		board._prompt = Prompt();
		board._promptSpoon = Prompt();
		board._target = At(0, 10, "pot");
		board._targetSize = Vector2.one;
		board._dropPoint = At(0, 12);
		MDragForPosObj spoon = board._dragSpoon = Make<MDragForPosObj>("spoon");
		spoon._audioUIPlayer = audio;
		spoon._target = board._target;
		spoon._targetSize = Vector2.one;
		board._spoonEnter = Delay(0.1f);
		board._actionBottle = Delay(1);
		board._penWater = Make<SpriteRenderer>("water");
		board._water_1 = board._water_2 = board._water_3 = Make<Image>("result");
		board._bottleParticles = board._resultPaticle = Make<ParticleSystem>();
		board._waterParicleActions = Enumerable.Repeat<MAction>(Delay(1), 8).ToArray();
		board._waterParticle = Enumerable.Repeat(board._bottleParticles, 8).ToArray();
		board._dragRightSound = new AudioClip();
		board._topBottles = board._topBottleCaps = new[] { Picture(), Picture(), Picture() };
		MDragForPosObj[] bottles = board._dragBottles = Enumerable.Range(0, 4).Select(i => Bottle(5 * i, audio)).ToArray();
		board._dragObjs = bottles;
		board._bottleCaps = bottles.Select(b => b.GetComponent<Image>()).ToArray();
		board._bottleActions = bottles.Select(b => (MAction)Delay(0.5f)).ToArray();
		board._spoonAnims = bottles.Select(b => b.GetComponent<SkeletonAnimation>()).ToArray();
		board._waterColors = Enumerable.Repeat(Color.white, 4).ToArray();
		var calls = new List<string>();
		board._boardCallfunc = i => calls.Add("solved");
		board._closeCallfunc = i => calls.Add("closed");
		Host.Frame(0.01f);
		board.openBoard();
		Host.Run(0.2f);
		var wanted = bottles.Where(b => b._dragAction._musicSound == board._dragRightSound).ToList();
		MDragForPosObj other = bottles.Except(wanted).Single();
		DragTo(other, board._target.position);
		// Dropping the bottle that was not asked for leaves its bottle action idle. A wanted
		// bottle starts its action as soon as it is let go.
		Assert.False(board._bottleActions[System.Array.IndexOf(bottles, other)].isAction());
		foreach (MDragForPosObj bottle in wanted) {
			Assert.False(spoon._dragEnabled);
			DragTo(bottle, board._target.position);
			Assert.True(board._bottleActions[System.Array.IndexOf(bottles, bottle)].isAction());
			Host.Run(1);
		}
		DragTo(spoon, board._target.position);
		// After the spoon drop nothing is reported within 7. By 7.5 the board has reported solved
		// and then closed, in that order.
		Host.Run(7);
		Assert.Empty(calls);
		Host.Run(0.5f);
		Assert.Equal(new[] { "solved", "closed" }, calls);
	}

	[Fact]
	public void D9_BrushPicBoardPaintsWhereItIsTouched() {
		MBrushPicBoard board = Board<MBrushPicBoard>();
		board._painter = Make<RenderTexturePainter>("painter");
		board._sourceTex = new[] { new Texture2D(4, 4), new Texture2D(2, 2) };
		Host.Frame(0.01f);
		// The press and drag points reach the painter as strokes at the same coordinates with z
		// set to 0. The painter draws from the first source texture unless changeTex picks
		// another.
		Host.Press(board.gameObject, new Vector2(1, 2));
		Host.Drag(new Vector2(3, 4));
		Host.Release(new Vector2(3, 4));
		Assert.Equal(new[] { new Vector3(1, 2, 0), new Vector3(3, 4, 0) }, board._painter.strokes.Select(s => s.position));
		Assert.Same(board._sourceTex[0], board._painter.sourceTexture);

		MBrushPicBoard other = Board<MBrushPicBoard>("other");
		other._painter = Make<RenderTexturePainter>("other painter");
		other._sourceTex = board._sourceTex;
		// changeTex(1) on a second board switches that board's painter to texture 1, which the
		// test checks after the next press.
		other.changeTex(1);
		Host.Press(other.gameObject, Vector2.zero);
		Assert.Same(other._sourceTex[1], other._painter.sourceTexture);
	}

	[Fact]
	public void D9_BrushLayerPaintsInTheChosenColourOnEveryPainter() {
		Manager();
		MBrushLayer layer = Layer<MBrushLayer>();
		layer._painter = Make<RenderTexturePainter>("painter");
		layer._painter_2 = Make<RenderTexturePainter>("small painter");
		layer._painter_2.transform.position = new Vector3(10, 0, 0);
		layer._painter_2.transform.localScale = Vector3.one * 0.5f;
		layer._color = new[] { red };
		Host.Frame(0.01f);
		layer.openLayer();
		Host.Run(0.2f);
		layer.setColor(0);
		Host.Press(layer.gameObject, new Vector2(2, 2));
		Host.Drag(new Vector2(4, 2));
		Host.Release(new Vector2(4, 2));
		Assert.Equal(new[] { new Vector3(2, 2, 0), new Vector3(4, 2, 0) }, layer._painter.strokes.Select(s => s.position));
		// The same touches reach the second painter as local points carried through its transform:
		// (10, 0) + 0.5 × (2, 2) = (11, 1), and (4, 2) gives (12, 1).
		Assert.Equal(new[] { new Vector3(11, 1, 0), new Vector3(12, 1, 0) }, layer._painter_2.strokes.Select(s => s.position));
		// Every stroke on both painters carries red, chosen by setColor(0).
		Assert.All(layer._painter.strokes.Concat(layer._painter_2.strokes), s => Assert.Equal(red, s.color));
	}

	[Fact]
	public void D10_LayerRestoresItsLayoutAndCopiesItsPlacedChildren() {
		Manager();
		MLayer layer = Layer<MLayer>();
		layer._closeBtn = Make<Button>("close");
		layer._closeBtnClickAction = Delay(0.1f);
		Transform moved = At(1, 2, "moved");
		layer._needTransForm = new[] { moved };
		Image faded = Make<Image>("faded");
		layer._needColor = new[] { faded };
		Transform source = layer._nodeForCopyChildren = Make<Transform>("source");
		Transform slot = At(50, 25, "slot", source);
		Make<SpriteRenderer>("piece", slot);
		Transform shelf = Make<Transform>("shelf");
		layer._nodesForAcceptChildren = new[] { shelf };
		Host.Frame(0.01f);
		// After the first frame the test moves and recolours these objects and adds a left-over
		// child. openLayer is expected to restore the position and colour from before that change,
		// and source is expected back to one child after 0.2.
		moved.position = new Vector3(9, 9, 0);
		faded.color = red;
		Transform left = Make<Transform>("left over", source);
		layer.openLayer();
		Assert.Equal(new Vector3(1, 2, 0), moved.position);
		Assert.Equal(Color.white, faded.color);
		Assert.Equal(1, source.childCount);
		Assert.False(layer._closeBtn.enabled);
		Host.Run(0.2f);
		Assert.True(layer._closeBtn.enabled);
		Assert.True(left == null);
		// The layer is closed twice, each time followed by 0.2. The shelf still ends up with a
		// single copy of the placed piece.
		for (int i = 0; i < 2; i++) {
			layer.closeLayer();
			Host.Run(0.2f);
		}
		Transform copy = shelf.GetChild(0);
		Assert.Equal(1, shelf.childCount);
		Assert.Equal("piece", copy.name);
		// The copy's local position and sorting order are not the slot's (50, 25). They are values
		// the layer gives the copy.
		Assert.Equal(new Vector3(2, 1, 0), copy.localPosition);
		Assert.Equal(14, copy.GetComponent<SpriteRenderer>().sortingOrder);
	}

	[Fact]
	public void D10_CollectLayerPiecesDraggedHomeRunItsEndAction() {
		MCollectLayer layer = Layer<MCollectLayer>();
		layer._closeBtn = Make<Button>("close");
		layer._closeBtnClickAction = Delay(0.1f);
		Manager()._globalPrompt = layer._prompt = Prompt();
		layer._allFixedAction = Delay(1);
		layer._fixedPosDis = Vector2.one;
		layer._scaleOffsetOnDrag = Vector2.one;
		layer._contennerActions = new MAction[] { Delay(1) };
		layer._needTransForm = new[] { At(0, 0) };
		// Both pieces map to index 0, so both share the one container action.
		layer._indexs = new[] { 0, 0 };
		Transform table = Make<Transform>("table");
		layer._pieces = new[] { Make<MDragToPos>("piece", table), Make<MDragToPos>("piece", table) };
		layer._fixedPosT = new[] { At(0, 5), At(5, 5) };
		layer._falledPosT = new[] { At(0, -5), At(5, -5) };
		foreach (MDragToPos piece in layer._pieces) {
			piece._audioUIPlayer = Make<AudioSource>();
		}
		Host.Frame(0.01f);
		layer.openLayer();
		Host.Run(0.2f);
		// After opening, the pieces are expected at their fall points, here piece 1 at (5, -5).
		Near(new Vector3(5, -5, 0), layer._pieces[1].transform.position);
		DragTo(layer._pieces[0], new Vector3(0, 5, 0));
		Assert.True(layer._contennerActions[0].isAction());
		DragTo(layer._pieces[1], new Vector3(5, 5, 0));
		// Right after the last piece is placed, the close button is off and the all-fixed action
		// has not started. It starts within the next 1.
		Assert.False(layer._closeBtn.enabled);
		Assert.False(layer._allFixedAction.isAction());
		Host.Run(1);
		Near(new Vector3(5, 5, 0), layer._pieces[1].transform.position);
		Assert.True(layer._allFixedAction.isAction());
	}

	/// <summary>
	/// Runs with five pieces and a crack image, and with two pieces and no crack image.
	/// </summary>
	[Theory, InlineData(5, true), InlineData(2, false)]
	public void D10_TogetherLayerBreaksAndRejoinsItsPieces(int n, bool crack) {
		Manager();
		MTogetherLayer layer = Layer<MTogetherLayer>();
		layer._closeBtn = Make<Button>("close");
		layer._closeBtnClickAction = Delay(0.1f);
		layer._showRing = Make<Transform>("ring");
		layer._brokenLine = crack ? Make<Image>("crack") : null;
		layer._allFixedAction = Delay(1);
		layer._fixedPosDis = Vector2.one;
		layer._scaleOffsetOnDrag = Vector2.one;
		// The pieces sit two parents deep, while every expected point is a world point set through
		// At.
		Transform table = Make<Transform>("table", Make<Transform>("room", Make<Transform>("house")));
		layer._pieces = Enumerable.Range(0, n).Select(i => Make<MDragToPos>("piece", table)).ToArray();
		layer._fixedPosT = Enumerable.Range(0, n).Select(i => At(i, 0)).ToArray();
		layer._brokenPosT = Enumerable.Range(0, n).Select(i => At(2 * i, 0)).ToArray();
		layer._falledPosT = Enumerable.Range(0, n).Select(i => At(5 * i, -5)).ToArray();
		foreach (MDragToPos piece in layer._pieces) {
			piece._audioUIPlayer = Make<AudioSource>();
		}
		Host.Frame(0.01f);
		layer.openLayer();
		// Straight after openLayer the last piece is exactly on its fixed point, (4, 0) when n =
		// 5. Within 3 it is at its fall point (5(n − 1), −5), which is (20, −5) for n = 5.
		Assert.Equal(new Vector3(n - 1, 0, 0), layer._pieces[n - 1].transform.position);
		Host.Run(3);
		Near(new Vector3(5 * (n - 1), -5, 0), layer._pieces[n - 1].transform.position);
		for (int i = 0; i < n; i++) {
			DragTo(layer._pieces[i], new Vector3(i, 0, 0));
		}
		Host.Run(1);
		// One second after the last drop the ring has scale zero. After another second the pieces
		// are rejoined and the all-fixed action is playing.
		Assert.Equal(Vector3.zero, layer._showRing.localScale);
		Host.Run(1);
		Near(new Vector3(n - 1, 0, 0), layer._pieces[n - 1].transform.position);
		Assert.True(layer._allFixedAction.isAction());
	}

	[Fact]
	public void D10_DoFingerLayerReportsSuccessWhenEveryPointIsTouched() {
		Manager();
		MDoFingerLayer layer = Layer<MDoFingerLayer>();
		layer._point = new[] { At(0, 0), At(5, 0) };
		layer._dis = new[] { Vector2.one, Vector2.one };
		// The index set before opening is the value the success callback later receives.
		layer.setIndex(1);
		int called = -1;
		layer._successedCallfunc = i => called = i;
		Host.Frame(0.01f);
		layer.openLayer();
		Host.Run(0.2f);
		// The first stroke presses at (0.5, 0.5), inside point 0's one-unit area, and releases
		// without dragging.
		Host.Press(layer.gameObject, new Vector2(0.5f, 0.5f));
		Host.Release(Vector2.zero);
		Host.Press(layer.gameObject, new Vector2(3, 0));
		Host.Drag(new Vector2(3, 2));
		// (3, 0) and (3, 2) touch neither point, so nothing is reported yet.
		Assert.Equal(-1, called);
		Assert.False(layer._outAction.isAction());
		// (5, 1) reaches point 1. The touch of point 0 from the earlier stroke still counts,
		// unlike on the points board, so the callback gets 1 and the out action starts.
		Host.Drag(new Vector2(5, 1));
		Assert.Equal(1, called);
		Assert.True(layer._outAction.isAction());
	}

	[Fact]
	public void D11_ConversationTypesEachLineBySpeakerThenSkips() {
		Manager();
		MSimpleConversation talk = Make<MSimpleConversation>("talk");
		var log = new List<string>();
		MAction action(string name, float time) {
			MAction a = Delay(time, name);
			a._startCallFunc = () => log.Add(name);
			return a;
		}
		talk._roleEnterAction = new[] { action("in 0", 0.2f), action("in 1", 0.2f) };
		talk._roleOutAction = new[] { action("out 0", 0.2f), action("out 1", 0.2f) };
		talk._skipEnterAction = Delay(0.1f);
		talk._skipOutAction = Delay(0.1f);
		talk._skipBtn = Make<Button>("skip");
		talk._overAction = Delay(1);
		talk._audioPlayer = Make<AudioSource>();
		talk._text = new[] { Make<Text>("left"), Make<Text>("right") };
		// Roles 0, 1, 0 send lines to the left, right and left texts. Each typing action targets
		// the transform of its speaker's text.
		talk._role = new[] { 0, 1, 0 };
		talk._talkAction = new[] { "Hello", "Hi there", "Bye" }.Select((words, i) => {
			MTextAction typing = Make<MTextAction>("typing");
			typing._transform = talk._text[talk._role[i]].transform;
			typing._targetWords = words;
			typing._duringTime = 0.5f;
			return typing;
		}).ToArray();
		talk._talkDelays = new[] { 0, 1f, 1f };
		talk._talkSounds = new AudioClip[3];
		talk._overActionDelay = 1;
		Host.Frame(0.01f);
		talk.playTalk();
		Host.Run(0.5f);
		Assert.InRange(talk._text[0].text.Length, 1, 4);
		// With the arguments in this order, "Hello" must start with the typed text, so the text is
		// a partial prefix of the line.
		Assert.StartsWith(talk._text[0].text, "Hello");
		Host.Run(0.4f);
		Assert.Equal(new[] { "Hello", "" }, talk._text.Select(t => t.text));
		Host.Run(1);
		Assert.Equal(new[] { "", "Hi there" }, talk._text.Select(t => t.text));
		Host.Run(1);
		Assert.Equal(new[] { "Bye", "" }, talk._text.Select(t => t.text));
		// The log shows an out and an in only where the speaker changes. The last line's speaker
		// gets no out before the over action.
		Assert.Equal(new[] { "in 0", "out 0", "in 1", "out 1", "in 0" }, log);
		Assert.False(talk._overAction.isAction());
		Host.Run(0.2f);
		Assert.True(talk._overAction.isAction());

		talk._nextStepBtn = Make<Button>("next");
		talk.playTalk();
		// With a next button set, playTalk hides it at scale zero. Clicking skip at 0.3 fills the
		// last line at once and shows the button, and the line stays through later runs.
		Assert.Equal(Vector2.zero, (Vector2)talk._nextStepBtn.transform.localScale);
		Host.Run(0.3f);
		Host.Click(talk._skipBtn);
		Assert.Equal("Bye", talk._text[0].text);
		Assert.Equal(Vector2.one, (Vector2)talk._nextStepBtn.transform.localScale);
		Host.Run(2);
		Assert.Equal("Bye", talk._text[0].text);

		// No talk sounds, and one speaker says two lines in a row.
		talk._talkSounds = new AudioClip[0];
		// Speaker 1 says two lines in a row, with no out and in between them. An empty sound array
		// is accepted for three lines.
		talk._role = new[] { 1, 1, 0 };
		log.Clear();
		talk.playTalk();
		Host.Run(3);
		Assert.Equal(new[] { "in 1", "out 1", "in 0" }, log);
	}

	[Fact]
	public void D12_PromptLoopsItsMovesAndStopsAtItsOrigin() {
		MPrompt prompt = Prompt();
		Manager()._globalPrompt = prompt;
		prompt._moveDiss = new[] { new Vector2(2, 0), new Vector2(0, 2) };
		prompt._isReturnToOrigin = true;
		Host.Frame(0.01f);
		prompt.setPos(new Vector2(1, 1));
		prompt.playPrompt();
		SpriteRenderer sprite = prompt.GetComponent<SpriteRenderer>();
		// setPos fixes the origin at (1, 1), and playPrompt shows the sprite at full alpha.
		Assert.Equal(1, sprite.color.a);
		Host.Run(0.5f);
		// Each 0.5 the prompt is expected to reach (3, 1), that is the origin plus the first move,
		// and then return to (1, 1) before moving out again.
		Near(new Vector3(3, 1, 0), prompt.transform.position);
		Host.Run(0.5f);
		Near(new Vector3(1, 1, 0), prompt.transform.position);
		Host.Run(0.5f);
		Near(new Vector3(3, 1, 0), prompt.transform.position);
		Host.Run(0.25f);
		// Stopping in mid-move hides the sprite and puts the prompt exactly on its origin at once.
		// After one frame no MAction components remain on it.
		prompt.stopPrompt();
		Assert.Equal(0, sprite.color.a);
		Assert.Equal(new Vector3(1, 1, 0), prompt.transform.position);
		Host.Frame(0.01f);
		Assert.Empty(prompt.GetComponents<MAction>());
	}
}
