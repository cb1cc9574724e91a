/*
 * Makes an object that, on press, stores its first pose once, then plays an optional grab action
 * followed by a group action that moves, rotates and scales it toward the finger plus offsets.
 * Once that group action is gone, the object follows the finger. It shakes near the edge of a box
 * around _centerPoint, and it shrinks away and destroys itself if the finger leaves that box. On
 * release it resets its scale and, when _isBackToOrigin is set, returns to the stored pose with
 * input off until the return ends. Subclasses hook into moves and release.
 */
using UnityEngine;
using DG;
using DG.Tweening;

/// <summary>
/// 能自由拖拽的物体。
/// 适用:
/// 
/// 1:用于拖拽类的关卡,创建类的关卡:
/// 		挂在需要可拖动的物体身上:
/// 		包含以下几个属性:获取时的播放动画函数，update函数(可选)，释放时的动画（可选）。
/// </summary>
public class MFreeDrag : MDragable
{
	/// <summary>
	/// 拖动时位置偏移
	/// </summary>
	[Header("拖动时位置偏移")]
	public Vector2 _dragPosOffset;

	/// <summary>
	/// 拖动时角度偏移
	/// </summary>
	[Header("拖动时角度偏移")]
	public float _dragRotateOffset;

	/// <summary>
	/// 拖动时缩放
	/// </summary>
	[Header("拖动时缩放")]
	public Vector2 _dragScaleOffset;

	/// <summary>
	/// 获取时的播放的动画(可选)
	/// </summary>
	[Header("获取动画(可选))")]
	public MAction _dragAction;

	/// <summary>
	/// 释放时的动画(可选)
	/// </summary>
	[Header("释放动画(可选)")]
	public MAction _releaseAction;

	/// <summary>
	/// _centerPoint and _pointSize define the box that limits dragging: it is centred on that
	/// point, with full width and height taken from _pointSize.
	/// </summary>
	public Transform _centerPoint;

	public Vector2 _pointSize;

	/// <summary>
	/// 是否回到原死位置
	/// </summary>
	public bool _isBackToOrigin = true;

	/// <summary>
	/// 位置信息(用于计算偏移)
	/// </summary>
	private Vector2 _originPos;

	/// <summary>
	/// 角度(用于计算偏移)
	/// </summary>
	private float _originRotate;

	/// <summary>
	/// 原始缩放(用于计算偏移)
	/// </summary>
	private Vector2 _originScale;

	/// <summary>
	/// 原始的父物体(防止由于层级变化出现点击不到的问题)
	/// </summary>
	private Transform _originParent;

	/// <summary>
	/// 临时保存的action指针，用于触摸进入时进行stopAction，防止因为任务及时结束后造成Drag被释放
	/// </summary>
	private MAction _tempAction;

	/// <summary>
	/// 标记，防止因为没有进行move操作，造成原始位置为0 0
	/// </summary>
	private bool _flag;

	/// <summary>
	/// Looping scale spring used by all drag events; it is created once in init and is stopped, not
	/// destroyed, between uses.
	/// </summary>
	private MScaleSpringAction _shakeAction;

	protected virtual void doOnDragMove(Vector2 pos)
	{
		
	}

	protected virtual void doOnTouchUp(Vector2 pos)
	{

	}

	public override void onReset()
	{

	}

	// Use this for initialization
	protected override  void init()
	{
		_originParent = transform.parent;


		// Every place that stops this shake then sets localScale to 0.25, the object's resting
		// scale while dragged.
		_shakeAction = gameObject.AddComponent<MScaleSpringAction>();
		_shakeAction._transform = transform;
		_shakeAction._duringTime = 0.1f;
		_shakeAction._targetScale = Vector2.one * 0.2f;
		_shakeAction._springScale = Vector2.one * 0.3f;
	}

	protected override void onFingerDown(Vector2 pos)
	{

		initOnDrag(pos);



	}

	protected override void onFingerUp(Vector2 pos)
	{
		_shakeAction._nextAction = null;
		_shakeAction.stopAction();
		transform.localScale = Vector3.one * 0.25f;
		doOnTouchUp(pos);
		if (_isBackToOrigin)
		{

			doReleaseAction();
		}
		
	}



	/// <summary>
	/// 初始化拖拽
	/// </summary>
	/// <param name="pos"></param>
	private void initOnDrag(Vector2 pos)
	{

		getOriginState();
		initData();
		doDragAction(pos);
	}

	private void initData()
	{
		
	}

	protected override void onDragMoveed(Vector2 pos)
	{

		// Following starts only when _tempAction compares equal to null, which for a Unity
		// component means it has been destroyed; until then the grab action alone moves the
		// object.
		if (_tempAction == null)
		{
			transform.position = new Vector3(pos.x, pos.y, 0) + new Vector3(_dragPosOffset.x, _dragPosOffset.y, 0);
			doOnDragMove(pos);
			// Distances are measured from the finger, not from the offset object. Example with
			// _pointSize.x 10 and the centre at x 0: |dx| 3 stays still, 4.5 shakes (past 0.4 ×
			// 10), and 5.5 drops out (past half of 10).
			if (Mathf.Abs(pos.x - _centerPoint.position.x) > _pointSize.x / 2 || Mathf.Abs(pos.y - _centerPoint.position.y) > _pointSize.y / 2)
			{
				_shakeAction._nextAction = null;
				_shakeAction.stopAction();
				transform.localScale = Vector3.one * 0.25f;
				dropOut();
				return;
			}
			if(Mathf.Abs(pos.x - _centerPoint.position.x) > _pointSize.x * 0.4f || Mathf.Abs(pos.y - _centerPoint.position.y) > _pointSize.y * 0.4f)
			{

				// Making the shake its own next action keeps it repeating while the finger stays
				// in the outer band.
				_shakeAction._nextAction = _shakeAction;
				_shakeAction.runAction();
			}
			else
			{
				_shakeAction._nextAction = null;
				_shakeAction.stopAction();
				transform.localScale = Vector3.one * 0.25f;
			}
		}
	}

	/// <summary>
	/// 获取时执行的动画
	/// </summary>
	/// <param name="curPos"></param>
	private void doDragAction(Vector2 curPos)
	{
		MGroupAction action = gameObject.AddComponent<MGroupAction>();
		action._ak_kind = new MGroupAction.ActionKind[3] { 
			MGroupAction.ActionKind.AK_posBySimple,
			MGroupAction.ActionKind.AK_rotateSimple,
			MGroupAction.ActionKind.AK_scaleSimple
		};

		action._ak_transform = new Transform[3] { 
			transform,
			transform,
			transform
		};

		action._ak_runTimeDelay = new float[3] { 
			0,
			0,
			0
		};
		action._ak_fPara = new float[4] { 
			0,
			0,
			_dragRotateOffset,
			0
		};
		// The first vector is the finger plus _dragPosOffset minus the current position; for
		// example, object at (1,1), finger at (3,2) and offset (0,0.5) give (2,1.5).
		action._ak_vec2Para = new Vector2[2]{
			_dragPosOffset+curPos - new Vector2(transform.position.x,transform.position.y),
			_dragScaleOffset
		};
		action.setAutoDestory(true);
		_tempAction = action;
		if (_dragAction != null)
		{
			_dragAction._nextAction = action;
			_dragAction.runAction();
		}
		else
		{
			action.runAction();
		}

	}

	/// <summary>
	/// 释放时执行的动画
	/// </summary>
	private void doReleaseAction()
	{
		
		MGroupAction action = gameObject.AddComponent<MGroupAction>();
		action._ak_kind = new MGroupAction.ActionKind[3] { 
			MGroupAction.ActionKind.AK_posToSimple,
			MGroupAction.ActionKind.AK_rotateSimple,
			MGroupAction.ActionKind.AK_scaleSimple
		};
		action._ak_transform = new Transform[3] { 
			transform,
			transform,
			transform
		};
		action._ak_runTimeDelay = new float[3] { 
			0,
			0,
			0
		};
		action._ak_fPara = new float[4] { 
			0.5f,
			0.5f,
			_originRotate,
			0.5f
		};
		action._ak_vec2Para = new Vector2[2]{
			_originPos,
			_originScale
		};
		action.setAutoDestory(true);
		
		// Input stays off until setEnable runs at the end of the chain, which is after
		// _releaseAction when one is set and after this group action otherwise.
		setDisble();
		if (_releaseAction != null)
		{
			action._nextAction = _releaseAction;
			_releaseAction._overCallFunc = setEnable;
		}
		else
		{
			action._overCallFunc = setEnable;
		}
		if (_tempAction != null)
		{
			Destroy(_tempAction);
		}
		action.runAction();
	}

	/// <summary>
	/// 获取原始状态
	/// </summary>
	private void getOriginState()
	{
		// _flag makes the pose be captured only on the first press, so every return goes back to
		// that first pose rather than to where the last release ended.
		if (!_flag)
		{
			_flag = true;
			_originPos = new Vector2(transform.position.x, transform.position.y);
			//解决部分物体的显示被缩放问题
			_originScale = new Vector2(transform.localScale.x, transform.localScale.y);
			_originRotate = transform.rotation.eulerAngles.z;
		}
		
	}

	/// <summary>
	/// Turns input off, then springs the scale to zero from 1.2 times the current scale, with
	/// _duringTime 0.5, and destroys the whole GameObject when the spring ends.
	/// </summary>
	public void dropOut()
	{
		_enabled = false;
		MScaleSpringAction springAction = gameObject.AddComponent<MScaleSpringAction>();
		springAction._duringTime = 0.5f;
		springAction._targetScale = Vector2.zero;
		springAction._springScale = new Vector2(transform.localScale.x, transform.localScale.y)*1.2f;
		springAction.setAutoDestory(true);
		springAction._transform = this.transform;
		springAction.runAction();
		springAction._overCallFunc = ()=> {
			Destroy(this.gameObject);
		};
	}



}
