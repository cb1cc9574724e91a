/*
 * Plays a sequence of steps configured as parallel inspector arrays: each step index names a kind,
 * a target and a delay, and its values are taken in order from shared typed parameter arrays.
 * initAction resets the cursors. updateAction waits out each step's delay, measured from the start
 * of the last timed step rather than its end. doAction adds the matching action component to the
 * target, fills it and runs it. Started steps are kept in _actions so that stopAction can stop
 * them all before chaining the next action and the callback.
 */
using UnityEngine;
using DG.Tweening;

public class MGroupAction : MAction
{
	// 动作的类型
	public enum ActionKind
	{
		AK_posByInstant,
		AK_posToInstant,
		AK_posBySimple,
		AK_posToSimple,
		AK_posBySpring,
		AK_posToSpring,
		AK_scaleInstant,
		AK_scaleSimple,
		AK_scaleSpring,
		AK_rotateInstant,
		AK_rotateSimple,
		AK_rotateSpring,
		AK_colorInstant,
		AK_colorSimple,
		AK_shake,
		AK_delay,
		AK_spine,
		AK_anim,
		AK_order,
		AK_posParabola,
		AK_alphaInstant,
		AK_alphaSimple,
		AK_jumpTo,
		AK_jumpBy,
		AK_ParaBolaBy
	}

	[Header ("动作数据")]
	public ActionKind[] _ak_kind;//动作类型
	/// <summary>
	/// _ak_kind, _ak_transform and _ak_runTimeDelay are indexed by step; updateAction counts steps
	/// by this array's length and isOver by _ak_kind's, so all three need the same number of
	/// entries.
	/// </summary>
	public Transform[] _ak_transform;//执行目标
	/// <summary>
	/// Seconds to wait after the previous timed step started; a value of 0.01 or less starts the
	/// step in the same frame as the one before it.
	/// </summary>
	public float[] _ak_runTimeDelay;//执行时间间隔

	/// <summary>
	/// The five parameter arrays are not indexed per step: each is read front to back across all
	/// steps, taking one or more entries per step according to its kind.
	/// </summary>
	public float[] _ak_fPara;//参数1
	public Vector2[] _ak_vec2Para;//参数2

	public Vector3[] _ak_vec3Para;//参数3
	public string[] _ak_strPara;//参数4
	public int[] _ak_intPara;//参数5

	/// <summary>
	/// When non-empty, the two sound arrays are indexed by step, so they need an entry for every
	/// step.
	/// </summary>
	public AudioClip[] _ak_UISound;
	public AudioClip[] _ak_musicSound;

	/// <summary>
	/// Holds each started step's action by step index; skipped steps leave null.
	/// </summary>
	MAction[] _actions;//所有动作


	/// <summary>
	/// Index of the next step to start.
	/// </summary>
	int _runIndex;
	/// <summary>
	/// Read cursors into each parameter array, advanced by doAction as values are taken.
	/// </summary>
	int _fIndex;//添加完之后++
	int _vec2Index;
	int _vec3Index;
	int _strIndex;
	int _intIndex;

	/// <summary>
	/// Time since the last timed step started, not since the group started.
	/// </summary>
	protected float _timeSincePlay;//动作过去的时间

	/// <summary>
	/// The most recently started step.
	/// </summary>
	MAction _curAction;//当前动作

	protected override bool isOver ()
	{
		// Finishes only after every step has started and the last started step compares equal to
		// null, which for a Unity object also holds once it has been destroyed.
		if (_runIndex >= _ak_kind.Length && _curAction == null) {
			return true;
		}
		return false;
	}

	protected override void initAction ()
	{
		_runIndex = 0;
		_fIndex = 0;
		_vec2Index = 0;
		_vec3Index = 0;
		_timeSincePlay = 0.0F;
		_strIndex = 0;
		_intIndex = 0;
		// Sized per step so stopAction can reach each started step.
		_actions = new MAction[_ak_kind.Length];
	}

	protected override void updateAction ()
	{
		_timeSincePlay += Time.deltaTime;
		// Example: delays 0.5, 0 and 1 start the first step at 0.5 s, the second in the same
		// frame, and the third 1 s after that.
		if (_runIndex < _ak_transform.Length && _timeSincePlay >= _ak_runTimeDelay [_runIndex]) {
			//执行当前动作
			bool isOK = doAction ();		
			// The clock restarts only after a timed step, not for the steps chained in the loop
			// below.
			_timeSincePlay = 0.0f;
			_runIndex++;

			//执行延迟时间为0的动作
			while (_runIndex < _ak_transform.Length && (_ak_runTimeDelay [_runIndex] <= 0.01f || !isOK)) {//0.01f时间等于0
				isOK = doAction ();//时间为0不记录
				_runIndex++;
			}
		}
	}

	bool doAction ()
	{
		// A missing target skips the step, but its parameters are still consumed, so every later
		// step reads its own entries.
		if (!_ak_transform [_runIndex]) {//缺少对象
			switch (_ak_kind [_runIndex]) {
			// The counts here must match the reads below for the same kind, or every later step
			// reads shifted values.
			case ActionKind.AK_posByInstant: case ActionKind.AK_posToInstant: case ActionKind.AK_scaleInstant:
				_vec2Index++;
				break;
			case ActionKind.AK_posBySimple: case ActionKind.AK_posToSimple: case ActionKind.AK_scaleSimple: case ActionKind.AK_shake:
				_vec2Index++;
				_fIndex++;
				break;
			case ActionKind.AK_posBySpring: case ActionKind.AK_posToSpring: case ActionKind.AK_scaleSpring:
			case ActionKind.AK_posParabola: case ActionKind.AK_jumpTo: case ActionKind.AK_jumpBy: case ActionKind.AK_ParaBolaBy:
				_vec2Index += 2;
				_fIndex++;
				break;
			case ActionKind.AK_rotateInstant: case ActionKind.AK_delay: case ActionKind.AK_anim: case ActionKind.AK_alphaInstant:
				_fIndex++;
				break;
			case ActionKind.AK_rotateSimple: case ActionKind.AK_alphaSimple:
				_fIndex += 2;
				break;
			case ActionKind.AK_rotateSpring:
				_fIndex += 3;
				break;
			case ActionKind.AK_colorInstant:
				_fIndex++;
				_vec3Index++;
				break;
			case ActionKind.AK_colorSimple:
				_fIndex += 2;
				_vec3Index++;
				break;
			case ActionKind.AK_spine:
				_fIndex++;
				_strIndex++;
				break;
			case ActionKind.AK_order:
				_intIndex++;
				break;
			}
			return false;	
		}
		// Values are read in the order written in each case, so entries in a shared array must be
		// laid out that way; for example, posBySimple followed by rotateSimple needs _ak_fPara as
		// move time, rotate time, rotate target.
		switch (_ak_kind [_runIndex]) {
		case ActionKind.AK_posByInstant:			
			// AddComponent always adds a new component, so repeated steps on one target each get
			// their own action.
			MPositionByInstantAction pbia = (_ak_transform [_runIndex]).gameObject.AddComponent<MPositionByInstantAction> ();
			pbia._disPosition = _ak_vec2Para [_vec2Index++];
			_curAction = pbia;

			break;
		case ActionKind.AK_posToInstant:			
			MPositionToInstantAction ptia = (_ak_transform [_runIndex]).gameObject.AddComponent<MPositionToInstantAction> ();
			ptia._targetPosition = _ak_vec2Para [_vec2Index++];
			_curAction = ptia;

			break;

		case ActionKind.AK_posBySimple:
			MSimpleMoveBy psb = (_ak_transform [_runIndex]).gameObject.AddComponent<MSimpleMoveBy> ();
			psb._targetDis = _ak_vec2Para [_vec2Index++];
			psb._duringTime = _ak_fPara [_fIndex++];
			_curAction = psb;
			break;
		case ActionKind.AK_posToSimple:
			MSimpleMoveTo pts = (_ak_transform [_runIndex]).gameObject.AddComponent<MSimpleMoveTo> ();
			pts._targetPosition = _ak_vec2Para [_vec2Index++];
			pts._duringTime = _ak_fPara [_fIndex++];
			_curAction = pts;
			break;

		case ActionKind.AK_posBySpring:
			MSpringMoveBy psb1 = (_ak_transform [_runIndex]).gameObject.AddComponent<MSpringMoveBy> ();
			psb1._targetDis = _ak_vec2Para [_vec2Index++];
			psb1._springDis = _ak_vec2Para [_vec2Index++];
			psb1._duringTime = _ak_fPara [_fIndex++];
			_curAction = psb1;
			break;
		case ActionKind.AK_posToSpring:
			MSpringMoveTo pts1 = (_ak_transform [_runIndex]).gameObject.AddComponent<MSpringMoveTo> ();
			pts1._targetPosition = _ak_vec2Para [_vec2Index++];
			pts1._springPosition = _ak_vec2Para [_vec2Index++];
			pts1._duringTime = _ak_fPara [_fIndex++];
			_curAction = pts1;
			break;

		case ActionKind.AK_scaleInstant:
			MScaleInstantAction ssfa = (_ak_transform [_runIndex]).gameObject.AddComponent<MScaleInstantAction> ();
			ssfa._targetScale = _ak_vec2Para [_vec2Index++];
			_curAction = ssfa;
			break;

		case ActionKind.AK_scaleSimple:
			MScaleSimpleAction ssft = (_ak_transform [_runIndex]).gameObject.AddComponent<MScaleSimpleAction> ();
			ssft._duringTime = _ak_fPara [_fIndex++];
			ssft._targetScale = _ak_vec2Para [_vec2Index++];
			_curAction = ssft;
			break;
		case ActionKind.AK_scaleSpring:
			MScaleSpringAction sts = (_ak_transform [_runIndex]).gameObject.AddComponent<MScaleSpringAction> ();
			sts._duringTime = _ak_fPara [_fIndex++];
			sts._targetScale = _ak_vec2Para [_vec2Index++];
			sts._springScale = _ak_vec2Para [_vec2Index++];
			_curAction = sts;
			break;

		case ActionKind.AK_rotateInstant:
			MRotateInstantAction sjrdfa = (_ak_transform [_runIndex]).gameObject.AddComponent<MRotateInstantAction> ();
			sjrdfa._targetRatation = _ak_fPara [_fIndex++];
			_curAction = sjrdfa;
			break;

		case ActionKind.AK_rotateSimple:
			MRotateSimpleAction srat = (_ak_transform [_runIndex]).gameObject.AddComponent<MRotateSimpleAction> ();
			srat._duringTime = _ak_fPara [_fIndex++];
			srat._targetRotate = _ak_fPara [_fIndex++];
			_curAction = srat;
			break;
		case ActionKind.AK_rotateSpring:
			MRotateSpringAction srbt = (_ak_transform [_runIndex]).gameObject.AddComponent<MRotateSpringAction> ();
			srbt._duringTime = _ak_fPara [_fIndex++];
			srbt._targetRotate = _ak_fPara [_fIndex++];
			srbt._springRotate = _ak_fPara [_fIndex++];
			_curAction = srbt;
			break;

		case ActionKind.AK_colorInstant:			
			MColorInstantAction scfa = (_ak_transform [_runIndex]).gameObject.AddComponent<MColorInstantAction> ();
			scfa._alphaTarget = _ak_fPara [_fIndex++];
			scfa._colorTarget = _ak_vec3Para [_vec3Index++];
			_curAction = scfa;
			break;

		case ActionKind.AK_colorSimple:
			MColorSimpleAction sct = (_ak_transform [_runIndex]).gameObject.AddComponent<MColorSimpleAction> ();
			sct._duringTime = _ak_fPara [_fIndex++];
			sct._alphaTarget = _ak_fPara [_fIndex++];
			sct._colorTarget = _ak_vec3Para [_vec3Index++];
			_curAction = sct;
			break;

		case ActionKind.AK_delay:
			MDelayAction dat = (_ak_transform [_runIndex]).gameObject.AddComponent<MDelayAction> ();
			dat._duringTime = _ak_fPara [_fIndex++];
			_curAction = dat;
			break;

		case ActionKind.AK_shake:
			MShakeAction csa = (_ak_transform [_runIndex]).gameObject.AddComponent<MShakeAction> ();
			// Shake reads a position offset and a rotation amplitude but no duration.
			csa._disPosition = _ak_vec2Para [_vec2Index++];
			csa._disRotate = _ak_fPara [_fIndex++];
			_curAction = csa;
			break;

		case ActionKind.AK_spine:
			MSpineAction spat = (_ak_transform [_runIndex]).gameObject.AddComponent<MSpineAction> ();
			spat._duringTime = _ak_fPara [_fIndex++];
			spat._actionName = _ak_strPara [_strIndex++];
			_curAction = spat;
			break;

		case ActionKind.AK_order:
			MChangerOrderAction coa = (_ak_transform [_runIndex]).gameObject.AddComponent<MChangerOrderAction> ();
			coa._targetOrder = _ak_intPara [_intIndex++];
			_curAction = coa;
			break;

		case ActionKind.AK_anim:
			MAnimAction animationAction = (_ak_transform [_runIndex]).gameObject.AddComponent<MAnimAction> ();
			animationAction._duringTime = _ak_fPara [_fIndex++];
			_curAction = animationAction;
			break;

		case ActionKind.AK_posParabola:
			MParaBolaAction pba = (_ak_transform [_runIndex]).gameObject.AddComponent<MParaBolaAction> ();
			pba._targetPos = _ak_vec2Para [_vec2Index++];
			pba._midPos = _ak_vec2Para [_vec2Index++];
			pba._duringTime = _ak_fPara [_fIndex++];
			_curAction = pba;
			break;
		case ActionKind.AK_alphaInstant:
			MAlphaInstantAction aia = (_ak_transform [_runIndex]).gameObject.AddComponent<MAlphaInstantAction> ();
			aia._alphaTarget = _ak_fPara [_fIndex++];
			_curAction = aia;
			break;
		case ActionKind.AK_alphaSimple:
			MAlphaSimpleAction aia1 = (_ak_transform [_runIndex]).gameObject.AddComponent<MAlphaSimpleAction> ();
			aia1._duringTime = _ak_fPara [_fIndex++];
			aia1._alphaTarget = _ak_fPara [_fIndex++];
			_curAction = aia1;
			break;
		case ActionKind.AK_jumpTo:
			MJumpToAction jta = (_ak_transform [_runIndex]).gameObject.AddComponent<MJumpToAction> ();
			jta._duringTime = _ak_fPara [_fIndex++];
			jta._targetPosition = _ak_vec2Para [_vec2Index++];
			jta._highPosition = _ak_vec2Para [_vec2Index++];
			_curAction = jta;
			break;
		case ActionKind.AK_jumpBy:
			MJumpByAction jba = (_ak_transform [_runIndex]).gameObject.AddComponent<MJumpByAction> ();
			jba._duringTime = _ak_fPara [_fIndex++];
			jba._targetDis = _ak_vec2Para [_vec2Index++];
			jba._highDis = _ak_vec2Para [_vec2Index++];
			_curAction = jba;
			break;
		case ActionKind.AK_ParaBolaBy:
			MParaBolaByAction pbna = (_ak_transform [_runIndex]).gameObject.AddComponent<MParaBolaByAction> ();
			pbna._duringTime = _ak_fPara [_fIndex++];
			pbna._targetDis = _ak_vec2Para [_vec2Index++];
			pbna._midDis = _ak_vec2Para [_vec2Index++];
			_curAction = pbna;
			break;
		}
		if (_ak_UISound != null && _ak_UISound.Length > 0) {
			_curAction._UISound = _ak_UISound [_runIndex];
		}
		if (_ak_musicSound != null && _ak_musicSound.Length > 0) {
			_curAction._musicSound = _ak_musicSound [_runIndex];
		}
		//开始动作
		_curAction._transform = _ak_transform [_runIndex];
		_curAction.setAutoDestory (true);
		_curAction.runAction ();
		_actions [_runIndex] = _curAction;

		// True tells updateAction the step ran; a skipped step returns false above.
		return true;
	}

	//停止动作
	public override void stopAction ()
	{
		// The _isAction check makes every call after the first do nothing.
		if (_isAction) {
			_isAction = false;
			//停止动作子序动作
			for (int i = 0; i < _actions.Length; i++) {
				// The implicit bool conversion skips empty slots and destroyed components.
				if (_actions [i]) {
					_actions [i].stopAction ();
				}
			}
			if (_curAction) {
				_curAction.stopAction ();
			}
			//执行顺序动作
			if (_nextAction) {
				_nextAction.runAction ();
			}
			//执行方法
			if (_overCallFunc != null) {
				_overCallFunc ();
			}
			//是否自动销毁
			if (_isAutoDestory) {
				Destroy (this);
			}
		}
	}
}
