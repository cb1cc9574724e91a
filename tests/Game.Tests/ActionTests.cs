using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ActionTests : Scene {
	/// <summary>
	/// Points the action at the given transform, or at its own one when none is given.
	/// </summary>
	static T Act<T>(Transform target = null) where T : MAction {
		T action = Make<T>("action");
		action._transform = target ?? action.transform;
		return action;
	}

	/// <summary>
	/// The extra 0.1 s runs past the duration, so an instant action with 0 seconds still gets
	/// frames to run.
	/// </summary>
	static void RunToEnd(MAction action, float seconds) {
		action.runAction();
		Host.Run(seconds + 0.1f);
		Assert.False(action.isAction());
	}

	[Fact]
	public void A1_DelayActionCallsBackAndDestroysItself() {
		MDelayAction delay = Delay(1);
		MDelayAction next = delay.gameObject.AddComponent<MDelayAction>();
		next._duringTime = 10;
		int called = 0;
		delay._overCallFunc = () => called++;
		delay._nextAction = next;
		delay.setAutoDestory(true);
		delay.runAction();
		Host.Run(0.5f);
		// A second runAction mid-way does not restart the delay: 0.5 + 0.6 s passes the 1 s once,
		// and the callback counts once.
		delay.runAction();
		Host.Run(0.6f);
		Assert.Equal(1, called);
		Assert.True(next.isAction());
		// Once destroyed by auto-destroy, the action compares equal to null, as Unity objects do.
		Assert.True(delay == null);
	}

	[Fact]
	public void A2_GroupActionVisitsEachPointInTurn() {
		Transform t = Make<Transform>();
		MGroupAction group = Act<MGroupAction>();
		group._ak_kind = new[] { MGroupAction.ActionKind.AK_posToSimple, MGroupAction.ActionKind.AK_posToSimple };
		group._ak_transform = new[] { t, t };
		group._ak_runTimeDelay = new[] { 0f, 1f };
		group._ak_fPara = new[] { 1f, 1f };
		group._ak_vec2Para = new[] { new Vector2(4, 0), new Vector2(4, 6) };
		group.runAction();
		// Step one reaches (4,0) in 1 s; step two starts 1 s in and lasts 1 s, so it ends within
		// the 2.22 s total.
		Host.Run(1.02f);
		Assert.Equal(new Vector3(4, 0, 0), t.position);
		Host.Run(1.2f);
		Assert.Equal(new Vector3(4, 6, 0), t.position);
		Assert.False(group.isAction());
		// A step without a target is skipped, and the next step still reads its own parameters.
		group._ak_transform = new[] { null, t };
		group._ak_runTimeDelay = new[] { 0f, 0f };
		group._ak_vec2Para = new[] { new Vector2(9, 9), new Vector2(1, 2) };
		group.runAction();
		Host.Run(1.2f);
		Assert.Equal(new Vector3(1, 2, 0), t.position);
	}

	[Fact]
	public void A3_MovesEndAtTheTarget() {
		Transform t = Make<Transform>();
		t.position = new Vector3(1, 1, 0);
		MSimpleMoveBy by = Act<MSimpleMoveBy>(t);
		by._duringTime = 1;
		by._targetDis = new Vector2(2, 0);
		RunToEnd(by, 1);
		// Each move starts where the last ended: (1,1) plus (2,0) gives (3,1).
		Assert.Equal(new Vector3(3, 1, 0), t.position);
		MSpringMoveTo spring = Act<MSpringMoveTo>(t);
		spring._duringTime = 1;
		spring._targetPosition = new Vector2(0, 5);
		spring._springPosition = new Vector2(0, 6);
		RunToEnd(spring, 1);
		Assert.Equal(new Vector3(0, 5, 0), t.position);
		MSpringMoveBy springBy = Act<MSpringMoveBy>(t);
		springBy._duringTime = 1;
		springBy._targetDis = new Vector2(1, 0);
		springBy._springDis = new Vector2(2, 0);
		RunToEnd(springBy, 1);
		// The By moves add to the current position: (0,5) plus (1,0) gives (1,5).
		Assert.Equal(new Vector3(1, 5, 0), t.position);
		MSimpleMoveTo to = Act<MSimpleMoveTo>(t);
		to._duringTime = 1;
		to._targetPosition = new Vector2(-2, 2);
		RunToEnd(to, 1);
		Assert.Equal(new Vector3(-2, 2, 0), t.position);
		MMoveBy move = Act<MMoveBy>(t);
		move._duringTime = 1;
		move._targetDis = new Vector2(2, 2);
		RunToEnd(move, 1);
		Assert.Equal(new Vector3(0, 4, 0), t.position);
		MPositionByInstantAction posBy = Act<MPositionByInstantAction>(t);
		posBy._disPosition = new Vector2(1, 1);
		RunToEnd(posBy, 0);
		// (0,4) plus (1,1) gives (1,5).
		Assert.Equal(new Vector3(1, 5, 0), t.position);
		MPositionToInstantAction posTo = Act<MPositionToInstantAction>(t);
		posTo._targetPosition = new Vector2(7, 7);
		RunToEnd(posTo, 0);
		Assert.Equal(new Vector3(7, 7, 0), t.position);
	}

	/// <summary>Runs an arc from (0,0) to (4,0) and returns the highest y on the way.</summary>
	static float ArcTop(MIntervalAction arc) {
		arc._transform.position = Vector3.zero;
		arc._duringTime = 1;
		arc.runAction();
		float top = 0;
		// 70 frames of 1/60 s run about 1.17 s, past the 1 s duration, so the end point can be
		// checked exactly.
		for (int i = 0; i < 70; i++) {
			Host.Frame(1 / 60f);
			top = Math.Max(top, arc._transform.position.y);
		}
		Assert.Equal(new Vector3(4, 0, 0), arc._transform.position);
		return top;
	}

	[Fact]
	public void A4_ArcsEndAtTheTargetAndPassAbove() {
		MJumpByAction jumpBy = Act<MJumpByAction>();
		jumpBy._targetDis = new Vector2(4, 0);
		jumpBy._highDis = new Vector2(2, 3);
		// The peak is set at y 3, so a top above 2.9 shows the path passes near it.
		Assert.True(ArcTop(jumpBy) > 2.9f);
		MJumpToAction jumpTo = Act<MJumpToAction>();
		jumpTo._targetPosition = new Vector2(4, 0);
		jumpTo._highPosition = new Vector2(2, 3);
		Assert.True(ArcTop(jumpTo) > 2.9f);
		MParaBolaAction parabola = Act<MParaBolaAction>();
		parabola._targetPos = new Vector2(4, 0);
		parabola._midPos = new Vector2(2, 3);
		Assert.True(ArcTop(parabola) > 2.9f);
		MParaBolaByAction parabolaBy = Act<MParaBolaByAction>();
		parabolaBy._targetDis = new Vector2(4, 0);
		parabolaBy._midDis = new Vector2(2, 3);
		Assert.True(ArcTop(parabolaBy) > 2.9f);
		// A target at the peak's height: the jump rises all the way, with no fall.
		MJumpToAction riseTo = Act<MJumpToAction>();
		riseTo._targetPosition = riseTo._highPosition = new Vector2(4, 3);
		MJumpByAction riseBy = Act<MJumpByAction>();
		riseBy._targetDis = riseBy._highDis = new Vector2(4, 3);
		foreach (MIntervalAction rise in new MIntervalAction[] { riseTo, riseBy }) {
			rise._duringTime = 1;
			rise.runAction();
			Host.Run(0.5f);
			// Half way, the rising jump is between 2 and 3 in y, short of the peak at 3.
			Assert.InRange(rise.transform.position.y, 2, 3);
			Host.Run(0.6f);
			Assert.Equal(new Vector3(4, 3, 0), rise.transform.position);
		}
	}

	[Fact]
	public void A5_ScalesAndRotationsEndAtTheTarget() {
		Transform t = Make<Transform>();
		MScaleSpringAction spring = Act<MScaleSpringAction>(t);
		spring._duringTime = 1;
		spring._targetScale = new Vector2(2, 2);
		spring._springScale = new Vector2(3, 3);
		RunToEnd(spring, 1);
		// The spring action sets z along with x and y; the simple one below ends z at 1.
		Assert.Equal(new Vector3(2, 2, 2), t.localScale);
		MScaleSimpleAction simple = Act<MScaleSimpleAction>(t);
		simple._duringTime = 1;
		simple._targetScale = new Vector2(0.5f, 1);
		RunToEnd(simple, 1);
		Assert.Equal(new Vector3(0.5f, 1, 1), t.localScale);
		MScaleInstantAction instant = Act<MScaleInstantAction>(t);
		instant._targetScale = new Vector2(3, 3);
		RunToEnd(instant, 0);
		Assert.Equal(new Vector3(3, 3, 1), t.localScale);
		MRotateSimpleAction rotate = Act<MRotateSimpleAction>(t);
		rotate._duringTime = 1;
		rotate._targetRotate = 90;
		RunToEnd(rotate, 1);
		// Compared to 2 decimal places because the z angle is read back through a quaternion.
		Assert.Equal(90, t.localRotation.eulerAngles.z, 2);
		MRotateSpringAction rotateSpring = Act<MRotateSpringAction>(t);
		rotateSpring._duringTime = 1;
		rotateSpring._targetRotate = 180;
		rotateSpring._springRotate = 200;
		RunToEnd(rotateSpring, 1);
		Assert.Equal(180, t.localRotation.eulerAngles.z, 2);
		MRotateInstantAction rotateInstant = Act<MRotateInstantAction>(t);
		rotateInstant._targetRatation = 45;
		RunToEnd(rotateInstant, 0);
		Assert.Equal(45, t.localRotation.eulerAngles.z, 2);
	}

	[Fact]
	public void A6_ColourAndAlphaActionsColourSpritesAndImages() {
		SpriteRenderer sprite = Make<SpriteRenderer>();
		Image image = Make<Image>();
		MColorSimpleAction colour = Act<MColorSimpleAction>(sprite.transform);
		colour._duringTime = 1;
		colour._colorTarget = new Vector3(1, 0, 0);
		colour._alphaTarget = 0.5f;
		RunToEnd(colour, 1);
		Assert.Equal(new Color(1, 0, 0, 0.5f), sprite.color);
		MColorInstantAction colourNow = Act<MColorInstantAction>(image.transform);
		colourNow._colorTarget = new Vector3(0, 1, 0);
		colourNow._alphaTarget = 1;
		RunToEnd(colourNow, 0);
		Assert.Equal(new Color(0, 1, 0, 1), image.color);
		MAlphaSimpleAction alpha = Act<MAlphaSimpleAction>(image.transform);
		alpha._duringTime = 1;
		alpha._alphaTarget = 0;
		RunToEnd(alpha, 1);
		Assert.Equal(new Color(0, 1, 0, 0), image.color);
		MAlphaInstantAction alphaNow = Act<MAlphaInstantAction>(sprite.transform);
		alphaNow._alphaTarget = 1;
		RunToEnd(alphaNow, 0);
		// Only alpha changes: the red set on the sprite earlier stays.
		Assert.Equal(new Color(1, 0, 0, 1), sprite.color);
	}

	[Fact]
	public void A7_ShakeJittersWhileItRuns() {
		Manager();
		MShakeAction shake = Act<MShakeAction>();
		shake._disPosition = new Vector2(1, 0);
		shake.runAction();
		Host.Frame(0.04f);
		float first = shake.transform.position.x;
		Host.Frame(0.04f);
		// Two frames in a row sit 2 apart in x with a 1-unit offset, so the shake goes to the
		// other side each frame.
		Assert.Equal(2, Math.Abs(shake.transform.position.x - first), 3);
		Host.Run(3);
		// No duration is set, and the shake is still running after 3 s.
		Assert.True(shake.isAction());
	}

	[Fact]
	public void A8_TextActionTypesOnePageOverItsTime() {
		Text text = Make<Text>();
		MTextAction typing = Act<MTextAction>(text.transform);
		typing._duringTime = 1;
		typing._maxLetterSize = 4;
		typing._targetWords = "abcdefgh";
		typing.runAction();
		Host.Run(0.3f);
		// 0.3 s of 1 s over 8 letters is 2.4, shown as 2; at the end only the last page of 4,
		// "efgh", shows.
		Assert.Equal("ab", text.text);
		Host.Run(0.8f);
		Assert.Equal("efgh", text.text);
		Assert.False(typing.isAction());
	}

	[Fact]
	public void A9_A10_A11_AnimationSpineAndOrderActions() {
		Animator animator = Make<Animator>();
		MAnimAction anim = Act<MAnimAction>(animator.transform);
		anim._duringTime = 1;
		anim.runAction();
		Host.Frame(0.1f);
		// While running, the animator plays 0; after the duration it plays -1 and is disabled.
		Assert.Equal(0, animator.playing);
		Host.Run(1);
		Assert.Equal(-1, animator.playing);
		Assert.False(animator.enabled);
		SkeletonAnimation skeleton = Make<SkeletonAnimation>();
		MSpineAction spine = Act<MSpineAction>(skeleton.transform);
		spine._duringTime = 1;
		spine._actionName = "walk";
		spine.runAction();
		Assert.Equal("walk", skeleton.state.tracks[0].animationName);
		Assert.True(skeleton.state.tracks[0].loop);
		Host.Run(1.1f);
		// After the duration the track is frozen with time scale 0.
		Assert.Equal(0, skeleton.state.TimeScale);
		MChangerOrderAction order = Make<SpriteRenderer>().gameObject.AddComponent<MChangerOrderAction>();
		order._targetOrder = 7;
		RunToEnd(order, 0);
		Assert.Equal(7, order.GetComponent<SpriteRenderer>().sortingOrder);
	}

	[Fact]
	public void A12_ChainingPauseAndUISound() {
		MSceneLoadding1 manager = Manager();
		MDelayAction first = Delay(1);
		MDelayAction same = Delay(5);
		first._sameTimeAction = same;
		first._UISound = new AudioClip();
		int started = 0;
		first._startCallFunc = () => started++;
		first.runAction();
		Assert.True(same.isAction());
		Assert.Equal(1, started);
		// The UI sound plays as a one-shot on the manager's UI player, so Manager() must be set up
		// first.
		Assert.Equal(first._UISound, manager._audioUIPLayer.oneShots[0]);
		first.pause();
		// While paused, 2 s pass without ending the 1 s delay; after resume, 1.1 s more ends it.
		Host.Run(2);
		Assert.True(first.isAction());
		first.resume();
		Host.Run(1.1f);
		Assert.False(first.isAction());
	}

	static Skeleton OneBone(BoneData data) {
		Skeleton skeleton = new Skeleton();
		skeleton.bones.Add(new Bone(data));
		return skeleton;
	}

	/// <summary>Keys (time, x, y) at 1 s (2, 4) and 2 s (4, 8).</summary>
	static T Keys<T>(T timeline) where T : TranslateTimeline {
		timeline.frames = new float[] { 1, 2, 4, 2, 4, 8 };
		return timeline;
	}

	[Fact]
	public void B1_ScaleTimelineInterpolatesTimesSetupScale() {
		Skeleton skeleton = OneBone(new BoneData { scaleX = 0.5f, scaleY = 1 });
		Bone bone = skeleton.bones.Items[0];
		ScaleTimeline timeline = Keys(new ScaleTimeline(2));
		// Before the first key at 1 s, the bone keeps its setup scale x of 0.5.
		timeline.Apply(skeleton, 0, 0.5f, null, 1);
		Assert.Equal(0.5f, bone.scaleX);
		// At 1.5 s, half way between keys: x 3 times setup 0.5 is 1.5; y 6 times 1 is 6.
		timeline.Apply(skeleton, 0, 1.5f, null, 1);
		Assert.Equal(1.5f, bone.scaleX, 4);
		Assert.Equal(6, bone.scaleY, 4);
		// Past the last key the values hold at (4,8), times setup giving (2,8); alpha 0.5 mixes
		// from (1.5,6) to 1.75 and 7.
		timeline.Apply(skeleton, 0, 3, null, 0.5f);
		Assert.Equal(1.75f, bone.scaleX, 4);
		Assert.Equal(7, bone.scaleY, 4);
	}

	[Fact]
	public void B2_ShearTimelineAddsToSetupShear() {
		Skeleton skeleton = OneBone(new BoneData { shearX = 10 });
		Bone bone = skeleton.bones.Items[0];
		ShearTimeline timeline = Keys(new ShearTimeline(2));
		// A quarter of the way from (2,4) to (4,8) is (2.5,5); x adds setup shear 10 for 12.5.
		timeline.Apply(skeleton, 0, 1.25f, null, 1);
		Assert.Equal(12.5f, bone.shearX, 4);
		Assert.Equal(5, bone.shearY, 4);
		// Past the last key, (4,8) holds: 4 plus 10 is 14.
		timeline.Apply(skeleton, 0, 5, null, 1);
		Assert.Equal(14, bone.shearX, 4);
		Assert.Equal(8, bone.shearY, 4);
	}
}
