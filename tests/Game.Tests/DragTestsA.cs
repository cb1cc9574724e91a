/*
 * Drives each drag tool through simulated presses, drags and releases, then checks what the tool
 * reports. Tool<T> gives every tool the same setup. It wires the scene manager's prompt and one
 * button, sets the tool id to 7 and sends the arrival callback into _called. So an assertion on
 * _called checks how often, and with which id, the tool reported reaching its goal. Targets lie on
 * the x axis through At, and pointer points come from V. A drag to V(95) is therefore 5 units from
 * a target at 100.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DragTestsA : Scene {
	/// <summary>
	/// Ids handed to the tools' _dragToPosCallfunc, in call order. C2 clears it between its two
	/// passes because both passes share this instance.
	/// </summary>
	List<int> _called = new List<int>();
	/// <summary>
	/// The one button given to the manager. Tests read its enabled flag to see whether grabbing the
	/// tool locked the scene.
	/// </summary>
	Button _sceneBtn;

	/// <summary>The scene manager (with its global prompt and one button it locks) and a tool at
	/// the origin that returns there on release.</summary>
	T Tool<T>() where T : MDragObj {
		MSceneLoadding1 manager = Manager();
		manager._globalPrompt = Make<MPrompt>("prompt");
		manager._btns = new[] { _sceneBtn = Make<Button>("scene button") };
		T tool = Make<T>("tool");
		// Both of the tool's audio fields share the manager's audio source.
		tool._audioUIPlayer = tool._audioPlayer = manager._audioPlayer;
		tool._toolId = 7;
		tool._dragScale = Vector2.one;
		tool._isBackToOriginPos = true;
		// Passing the list's Add as the callback records each reported id.
		tool._dragToPosCallfunc = _called.Add;
		tool.reset();
		// With setDragEnable the first press grabs the tool; C1 shows a press after setDragDisable
		// grabs nothing.
		tool.setDragEnable();
		return tool;
	}

	static Transform At(float x, string name = "target") {
		Transform t = Make<Transform>(name);
		t.position = new Vector3(x, 0, 0);
		return t;
	}

	/// <summary>
	/// Pointer points lie on the x axis like the targets, so only the x gap to a target matters.
	/// </summary>
	static Vector2 V(float x) { return new Vector2(x, 0); }

	/// <summary>
	/// Each press is followed by a 0.1 s frame, and the assertions after Press read the tool's
	/// state after that frame.
	/// </summary>
	static void Press(MDragObj tool) {
		Host.Press(tool);
		Host.Frame(0.1f);
	}

	[Fact]
	public void C1_DragForPosObjCallsBackAtTarget() {
		MDragForPosObj tool = Tool<MDragForPosObj>();
		tool._target = At(100);
		tool._targetSize = new Vector2(20, 20);
		Host.Frame(0.1f);
		// A disabled tool ignores the press: it is not wrapped and the scene button stays enabled.
		tool.setDragDisable();
		Press(tool);
		Assert.False(tool.getWraped());
		Assert.True(_sceneBtn.enabled);
		tool.setDragEnable();
		Press(tool);
		// An enabled tool is wrapped on press, and the manager's button is off while the tool is
		// held.
		Assert.True(tool.getWraped());
		Assert.False(_sceneBtn.enabled);
		// At 50 the tool is 50 from the target at 100, outside the 20 by 20 size, so nothing is
		// reported. At 95 the gap of 5 lies inside it, and id 7 is reported once.
		Host.Drag(V(50));
		Assert.Empty(_called);
		Host.Drag(V(95));
		Assert.Equal(new[] { 7 }, _called);
		Host.Release(V(95));
		// With _isBackToOriginPos set, the released tool is back at zero one second later, and the
		// button is enabled again.
		Host.Run(1);
		Assert.Equal(Vector3.zero, tool.transform.position);
		Assert.True(_sceneBtn.enabled);
		// After goBackAndDisable, a later press no longer wraps the tool.
		tool.goBackAndDisable();
		Host.Run(1);
		Press(tool);
		Assert.False(tool.getWraped());
	}

	[Fact]
	public void C2_DragForPossObjFixesTargetsUpToPercent() {
		// Runs once without and once with _count. With a count of 2 per target, each target needs
		// two visits before its action starts.
		foreach (bool counted in new[] { false, true }) {
			Host.Clear();
			_called.Clear();
			MDragForPossObj tool = Tool<MDragForPossObj>();
			tool._targets = new[] { At(100), At(200), At(300) };
			tool._targetSizes = new[] { new Vector2(20, 20), new Vector2(20, 20), new Vector2(20, 20) };
			tool._targetActions = new MAction[] { Delay(10), Delay(10), Delay(10) };
			tool._percent = 0.6f;
			if (counted) {
				tool._count = new[] { 2, 2, 2 };
			}
			Host.Frame(0.1f);
			Press(tool);
			// The drag to 150 lies between targets, and 100 hits target 0. Without counts its
			// action starts at once; with counts it starts only on the second visit.
			Host.Drag(V(150));
			Host.Drag(V(100));
			Assert.Equal(!counted, tool._targetActions[0].isAction());
			Host.Drag(V(100));
			Assert.True(tool._targetActions[0].isAction());
			Assert.False(tool._targetActions[2].isAction());
			// Two drags to 200 fix the second target in either pass. Two of three fixed gives
			// 0.67, which reaches _percent 0.6, so all three actions run. That includes the third
			// target, which was never visited, and id 7 is reported once.
			Host.Drag(V(200));
			Host.Drag(V(200));
			Assert.All(tool._targetActions, a => Assert.True(a.isAction()));
			Assert.Equal(new[] { 7 }, _called);
			Assert.True(tool.isAllFixed());
		}
	}

	[Fact]
	public void C3_DragForPossPosFixesInTwoStages() {
		MDragForPossPos tool = Tool<MDragForPossPos>();
		tool._targets = new[] { At(100), At(200) };
		tool._targetSizes = new[] { new Vector2(20, 20), new Vector2(20, 20) };
		tool._targetActions = new MAction[] { Delay(10), Delay(10) };
		tool._resumeActions = new MAction[] { Delay(10), Delay(10) };
		tool._target2Actions = new MAction[] { Delay(10), Delay(10) };
		tool._nextTarget = At(-100, "next");
		tool._target2Size = new Vector2(20, 20);
		Host.Frame(0.1f);
		Press(tool);
		// Hitting the first target starts its action, and releasing at 0, away from the targets,
		// starts the matching resume action.
		Host.Drag(V(100));
		Assert.True(tool._targetActions[0].isAction());
		Host.Release(V(0));
		Assert.True(tool._resumeActions[0].isAction());
		Host.Run(1);
		// Each pass drags to target i, then to _nextTarget at -100. That starts the stage's second
		// action and leaves the tool no longer wrapped.
		for (int i = 0; i < 2; i++) {
			Press(tool);
			Host.Drag(V(100 * (i + 1)));
			Host.Drag(V(-100));
			Assert.True(tool._target2Actions[i].isAction());
			Assert.False(tool.getWraped());
			Host.Run(1);
		}
		// The second target's resume action never runs. Id 7 is reported once after both stages,
		// and the tool ends at the origin.
		Assert.False(tool._resumeActions[1].isAction());
		Assert.Equal(new[] { 7 }, _called);
		Assert.Equal(Vector3.zero, tool.transform.position);
	}

	[Fact]
	public void C4_DragForFadePointFadesEachRub() {
		DragForFadePoint tool = Tool<DragForFadePoint>();
		tool._targets = new[] { At(100), At(200) };
		tool._targetSizes = new[] { new Vector2(20, 20), new Vector2(20, 20) };
		tool._needCount = 2;
		SpriteRenderer first = tool._targets[0].gameObject.AddComponent<SpriteRenderer>();
		Host.Frame(0.1f);
		Press(tool);
		Host.Drag(V(150));
		// With _needCount 2, the first rub on target 0 fades its sprite to alpha 0.5 within the
		// next 1.1 s.
		Host.Drag(V(100));
		Host.Run(1.1f);
		Assert.Equal(0.5f, first.color.a, 3);
		Host.Drag(V(100));
		Host.Drag(V(200));
		// Target 1 has had one rub so far, so nothing is reported yet. Its second rub brings
		// target 0's alpha to 0 and reports id 7.
		Assert.Empty(_called);
		Host.Drag(V(200));
		Host.Run(1.1f);
		Assert.Equal(0f, first.color.a, 3);
		Assert.Equal(new[] { 7 }, _called);
	}

	[Fact]
	public void C5_DragChangeSpriteMultiLoadsNextPicture() {
		Png("p1", "p2");
		// The pictures are read from the folder set in Info._streamPath.
		Info._streamPath = Host.streamingAssetsPath;
		MDragChangeSpriteMulti tool = Tool<MDragChangeSpriteMulti>();
		tool._target = At(100);
		tool._targetSize = new Vector2(20, 20);
		tool._render = Make<SpriteRenderer>("picture");
		tool._picPaths = new[] { "p1.png", "p2.png" };
		Host.Frame(0.1f);
		Press(tool);
		Host.Drag(V(100));
		Host.Frame(0.1f);
		Assert.Equal("p1", tool._render.sprite.name);
		Assert.Equal(1, tool._render.sprite.texture.width);
		// A second visit right away keeps p1. After one more second the next visit loads p2, and
		// by then id 7 has been reported once.
		Host.Drag(V(100));
		Host.Frame(0.1f);
		Assert.Equal("p1", tool._render.sprite.name);
		Host.Run(1);
		Host.Drag(V(100));
		Host.Frame(0.1f);
		Assert.Equal("p2", tool._render.sprite.name);
		Assert.Equal(new[] { 7 }, _called);
	}

	[Fact]
	public void C6_DragChangeSpriteSwapsAndGoes() {
		MDragChangeSprite tool = Tool<MDragChangeSprite>();
		tool._target = At(100);
		tool._targetSize = new Vector2(20, 20);
		tool._render = Make<SpriteRenderer>("picture");
		tool._pic = new Sprite();
		Host.Frame(0.1f);
		Press(tool);
		// Short of the target the renderer has no sprite. On it, the renderer takes the tool's
		// _pic and id 7 is reported.
		Host.Drag(V(50));
		Assert.Null(tool._render.sprite);
		Host.Drag(V(100));
		Assert.Same(tool._pic, tool._render.sprite);
		Assert.Equal(new[] { 7 }, _called);
		Host.Frame(0.1f);
		// One frame later the tool is destroyed; Unity's overloaded == makes a destroyed component
		// equal null.
		Assert.True(tool == null);
	}

	[Fact]
	public void C7_DragForBrushObjPaintsUntilMostPointsAreTouched() {
		MDragForBrushObj tool = Tool<MDragForBrushObj>();
		// The painter records each stroke with its position and whether it erases.
		RenderTexturePainter painter = tool._painterCanvas = Make<RenderTexturePainter>("painter");
		tool._points = new[] { At(100), At(200), At(300), At(400), At(500) };
		tool._diss = new Vector2[5];
		Array.Fill(tool._diss, new Vector2(20, 20));
		Host.Frame(0.1f);
		Press(tool);
		// After the first drag there are two strokes, and the second one paints, not erases, at
		// the pointer (150, 0).
		Host.Drag(V(150));
		Assert.Equal(2, painter.strokes.Count);
		Assert.Equal(new Vector3(150, 0, 0), painter.strokes[1].position);
		Assert.False(painter.strokes[1].erase);
		// Touching points 100, 200 and 300 (3 of 5) reports nothing. The fourth, at 400, reports
		// id 7, switches the painter to erase and clears its strokes. The drag to 500 adds none.
		for (int i = 1; i <= 3; i++) {
			Host.Drag(V(100 * i));
		}
		Assert.Empty(_called);
		Host.Drag(V(400));
		Assert.Equal(new[] { 7 }, _called);
		Assert.True(painter.isErase);
		Assert.Empty(painter.strokes);
		Host.Drag(V(500));
		Assert.Empty(painter.strokes);
	}

	[Fact]
	public void C8_RadForcleanScribalErasesUntilAllPointsAreTouched() {
		MRadForcleanScribal tool = Tool<MRadForcleanScribal>();
		RenderTexturePainter painter = tool._painterCanvas = Make<RenderTexturePainter>("painter");
		tool._points = new[] { At(100), At(200) };
		tool._diss = new[] { new Vector2(20, 20), new Vector2(20, 20) };
		Host.Frame(0.1f);
		Press(tool);
		Host.Drag(V(150));
		Host.Drag(V(100));
		// After two drags there are three strokes; the third erases at (100, 0), on the first
		// point.
		Assert.Equal(3, painter.strokes.Count);
		Assert.True(painter.strokes[2].erase);
		Assert.Equal(new Vector3(100, 0, 0), painter.strokes[2].position);
		Assert.Empty(_called);
		// Touching the second point reports id 7 and scales the painter down to zero.
		Host.Drag(V(200));
		Assert.Equal(new[] { 7 }, _called);
		Assert.Equal(Vector3.zero, painter.transform.localScale);
	}
}
