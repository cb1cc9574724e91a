/*
 * Makes a UI element draggable with the pointer. On press it disables the scene through
 * MSenceManager, moves the element under _topNode and runs a grouped move, scale and rotate action
 * toward the pointer; drag events then follow the pointer. On pointer up the element either
 * animates back to its saved origin or stays where it was dropped. _dragEnabled and _isWraped gate
 * all three pointer handlers, and the release paths end in releaseCallfunc or destoryCallfunc,
 * which restore the sprite, re-enable the scene and allow grabbing again once any _releaseAction
 * ends. Subclasses hook in through init, the finger and drag overrides, and getTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// UI抓取对象.
/// 用于处理UI对象的抓取、拖动、释放等的交互
/// </summary>

public class MDragObj : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {
	[Header("是否可抓取")]
	public bool _dragEnabled = false;					// 抓取允许标志
	[Header("松开时是否回到原位置")]
	public bool _isBackToOriginPos;						// 回原位置标识
	[Header("原始位置")]
	public Vector2 _originPos;							// 初始始位置
	[Header("原始缩放")]
	public Vector2 _originScale;						// 初始缩放	
	[Header("原始角度")]
	public float _originRotation;						// 初始旋转角
	[Header("原始图像")]
	public Sprite _originSprite;						// 初始图像

	/// <summary>
	/// ----------------------------------------------------------
	/// ---------------------------------------------------------- UI物体的抓取参数组
	/// 松开时是否回到原位置关闭时使用
	/// </summary>
	[Header("释放动作时间")]
	public float _releaseTime = 0.5f;					// 后续动作动作时间
	/// <summary>
	/// 抓取位置偏移  相对于抓取点的偏移
	/// 抓取缩放
	/// 抓取角度
	/// 抓取时图像
	/// 抓取时时间
	/// </summary>
	[Header("抓取位置偏移")]
	public Vector2 _dragPosOffset;						// 抓取位置偏移
	[Header("抓取缩放")]
	public Vector2 _dragScale;							// 抓取缩放
	[Header("抓取角度")]
	public float _dragRotation;							// 抓取旋转角
	[Header("抓取时图像")]
	public Sprite _dragSprite;							// 抓取时的图像
	[Header("抓取动作时间")]
	public float _dragTime;								// 抓取动作时间
	[Header("抓取动作（可选）")]
	public MAction _dragAction;							// 抓取动作

	/// <summary>
	/// 松开动作
	/// ----------------------------------------------
	/// </summary>
	[Header("缩放动作（可选）")]
	public MAction _releaseAction;						// 释放动作

	public MAction _releaseBeginAction;                 // 释放时开始的动作

	/// <summary>
	/// 至于顶层的Trnasfrom
	/// </summary>
	public Transform _topNode;

	/// <summary>
	/// 提示的箭头
	/// </summary>
	[Header("箭头提示（可选）")]
	public MPrompt[] _prompts;							// 提示的箭头

	/// <summary>
	/// 提示箭头的坐标
	/// </summary>
	[Header("箭头位置（可选）")]
	public Vector2[] _promptPoss;						// 箭头位置

	/// <summary>
	/// 音效 音乐
	/// </summary>
	public AudioSource _audioPlayer;					// 音源 播放音乐用
	public AudioSource _audioUIPlayer;					// 音源 播放UI音效用
	public AudioClip _dragSound;						// 抓取时音效
	public AudioClip _dragPersonSound;					// 抓取时人物声音
	public AudioClip _releaseSound;						// 释放时音效
	public AudioClip _releasePersonSound;				// 释放时人物声音

	/// <summary>
	/// 震动动作
	/// </summary>
	private MScaleSpringAction _shakeAction;
	public int _toolId;					// 道具id值，用于区分不同道具
	/// <summary>
	/// 抓去完固定点d的回调
	/// </summary>
	public FixedCallfunc _dragCallfunc;                     // 抓取的回调
	/// <summary>
	/// 道具固定位置的回调
	/// </summary>
	public FixedCallfunc _dragToPosCallfunc;                // 抓取到固定位置回调
	/// <summary>
	/// 道具销毁的回调
	/// </summary>
	public FixedCallfunc _destoryCallfunc;                  // 道具销毁回调
	/// <summary>
	/// 手指松开的回调
	/// </summary>
	public FixedCallfunc _pointerUpCallFunc;                // 松开抓取回调
	/// <summary>
	/// 震动时的粒子
	/// </summary>
	public ParticleSystem _shakePaticle;					// 震动是，提示可以抓取道具的粒子

	/// <summary>
	/// 状态标准
	/// </summary>
	protected bool _isWraped;
	/// <summary>
	/// 松开是否需要销毁
	/// </summary>
	public bool _isFadeOnRelease;
	/// <summary>
	/// 大小闪动的动作
	/// </summary>
	private MAction _promptAction;
	/// <summary>
	/// 最原始的父物体
	/// </summary>
	private Transform _originParent;
	/// <summary>
	/// 播放人物声音的判断 这里用于交替播放物体的音效和人物发出的音效
	/// </summary>
	private bool _isPlayPersonSound = false;

	/// <summary>
	/// Delays in seconds before the person voice clip follows the drag or the release sound.
	/// </summary>
	public float _dragSoundTime = 0.5f;
	public float _releaseSoundTime = 0.5f;
	/// <summary>
	/// Gates the person voice clips. playReleaseSound clears it and Update sets it again after 5
	/// seconds, so grabs within that window play no voice.
	/// </summary>
	private bool _isSound = true;



	// 为了能实现连抓不出现声音叠加的问题
	private float _timeFormSound = 0;
	public bool getWraped() {
		return _isWraped;
	}

	/// <summary>
	/// Counts time only while voices are muted. After a release, voices return once 5 seconds of
	/// frames have passed, and the counter goes back to 0.
	/// </summary>
	void Update() {
		if (!_isSound) {
			_timeFormSound += Time.deltaTime;
			if (_timeFormSound >= 5) {
				_isSound = true;
				_timeFormSound = 0;
			}
		}		
	}

	public virtual void init() {
	}

	/// <summary>
	/// 抓取到时的处理
	/// </summary>
	/// <param name="pos"></param>
	protected virtual void onFingerDown(Vector2 pos) {
	}
	/// <summary>
	/// 拖动中的处理
	/// </summary>
	/// <param name="pos"></param>
	protected virtual void onDragMoveed(Vector2 pos) {

	}
	/// <summary>
	/// 松开后的处理
	/// </summary>
	/// <param name="pos"></param>
	protected virtual void onFingerUp(Vector2 pos) {

	}


	/// <summary>
	/// 重置提示
	/// </summary>
	protected virtual void resetPrompt() {
		// Pairs each prompt with the position at the same index in _promptPoss.
		for (int i = 0; i < _prompts.Length; i++) {
			_prompts[i].setPos(_promptPoss[i]);
		}
	}
	/// <summary>
	/// 显示提示
	/// </summary>
	protected virtual void showPrompt() {
		for (int i = 0; i < _prompts.Length; i++) {
			_prompts[i].playPrompt();
		}
	}
	/// <summary>
	/// 隐藏提示
	/// </summary>
	protected virtual void hidePrompt() {
		for (int i = 0; i < _prompts.Length; i++) {
			_prompts[i].stopPrompt();
		}
	}

	/// <summary>
	/// init runs first; the parent captured here is the one the release delay restores after the
	/// element was moved under _topNode.
	/// </summary>
	void Start() {
		init();
		_originParent = transform.parent;
	}
	/// <summary>
	/// 开始震动
	/// </summary>
	public void startShake() {
		// Acts only when a subclass supplies a target. The base getTarget returns null, so a plain
		// MDragObj never shakes.
		if (getTarget() != null) {
			// The spring component is created once from the scale at that moment. With a scale of
			// 1 it springs between 0.8 and 1.2.
			if (_shakeAction == null) {
				_shakeAction = (MScaleSpringAction)gameObject.AddComponent<MScaleSpringAction>();
				_shakeAction._transform = transform;
				_shakeAction._duringTime = 1;
				_shakeAction._targetScale = (new Vector2(transform.localScale.x, transform.localScale.y)) * 0.8f;
				_shakeAction._springScale = (new Vector2(transform.localScale.x, transform.localScale.y)) * 1.2f;
			}
			if (!_shakeAction.isAction()) {
				if (_shakePaticle) {
					_shakePaticle.Play();
				}
				// Pointing _nextAction at the action itself makes the shake repeat until stopShake
				// breaks the loop.
				_shakeAction._nextAction = _shakeAction;
				_shakeAction.runAction();
			}
			MPrompt globalPrompt = Camera.main.GetComponentInChildren<MSenceManager>()._globalPrompt;		// 场景公共的箭头
			globalPrompt.setPos(new Vector2(transform.position.x, transform.position.y));
			// The arrow's first move distance is the world-space vector from this element to the
			// target.
			globalPrompt._moveDiss[0] = (new Vector2(getTarget().position.x, getTarget().position.y)) - (new Vector2(transform.position.x, transform.position.y));
			globalPrompt.playPrompt();
			setDragEnable();
		}
	}


	protected virtual Transform getTarget() {
		return null;
	}

	/// <summary>
	/// 停止震动
	/// </summary>
	public void stopShake() {
		// Clearing _nextAction stops the loop. The scale is then rebuilt from _targetScale, which
		// was 0.8 of the original, so dividing by 0.8 turns 0.8 back into 1; the z scale becomes
		// 1.
		if (_shakeAction != null && _shakeAction.isAction()) {
			_shakeAction._nextAction = null;
			_shakeAction.stopAction();
			transform.localScale = new Vector3(_shakeAction._targetScale.x, _shakeAction._targetScale.y, 0.8f) / 0.8f;
			if (_shakePaticle) {
				_shakePaticle.Stop();
			}
		}
	}


	/// <summary>
	/// 开始大小闪烁
	/// </summary>
	public void scaleLAndS() {
		// The pulse is built once from the current scale. It grows to 1.3 times that scale and
		// loops through itself with a 1.5 s duration.
		if (_promptAction == null) {
			Vector2 originScale = new Vector2(transform.localScale.x, transform.localScale.y);
			MScaleSpringAction sp = gameObject.AddComponent<MScaleSpringAction>();
			sp._springScale = originScale * 1.3f;
			sp._targetScale = originScale;
			sp._nextAction = sp;
			sp._transform = transform;
			sp._duringTime = 1.5f;
			_promptAction = sp;
		}
		_promptAction.runAction();
	}
	/// <summary>
	/// 停止大小闪烁
	/// </summary>
	public void stopScaleLAndS() {
		// Unity reports a destroyed component as null, so the next scaleLAndS builds a fresh
		// pulse.
		if (_promptAction != null) {
			_promptAction.stopAction();
			Destroy(_promptAction);
		}
	}

	public void resetAndPromptLAndS() {
		reset();
		scaleLAndS();
	}

	/// <summary>
	/// Captures the current world position, local scale, z rotation and Image sprite as the values
	/// the release animation returns to, and clears the grabbed flag.
	/// </summary>
	public void reset() {
		_isWraped = false;
		_originPos = transform.position;
		_originScale = transform.localScale;
		_originRotation = transform.localRotation.eulerAngles.z;
		Image image = transform.GetComponent<Image>();
		if (image) {
			_originSprite = image.sprite;
		}
	}

	/// <summary>
	/// 手指按下UI道具时调用
	/// </summary>
	/// <param name="eventData">事件数据</param>
	public void OnPointerDown(PointerEventData eventData) {
		// Only an enabled element that is not already grabbed responds. The scene stays disabled
		// until a release callback or resetParent re-enables it.
		if (_dragEnabled && !_isWraped) {
			Camera.main.GetComponent<MSenceManager>().setSceneDisable();
			stopShake();
			Camera.main.GetComponentInChildren<MSenceManager>()._globalPrompt.stopPrompt();
			if (_topNode) {
				transform.SetParent(_topNode);
			}
			stopScaleLAndS();
			// Converts the pointer's screen position to world space. The drag action moves the
			// element to this point plus _dragPosOffset over _dragTime.
			Vector2 pos = Camera.main.ScreenToWorldPoint(eventData.position);
			// Grabbing is enabled now and again when the drag animation ends. _isWraped is set
			// only after onFingerDown, so subclass hooks still see the state from before the grab.
			doDragAction(pos)._overCallFunc = setDragEnable;
			setDragEnable();
			onFingerDown(pos);
			_isWraped = true;
			if (_dragAction) {
				_dragAction.runAction();
			}
			if (_dragCallfunc != null) {
				_dragCallfunc(_toolId);
			}
		}
	}

	/// <summary>
	/// 道具拖动中时调用
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrag(PointerEventData eventData) {
		if (_dragEnabled && _isWraped) {			// 可以抓取，且已经抓取过
			Vector2 pos = Camera.main.ScreenToWorldPoint(eventData.position);
			// Follows the pointer with _dragPosOffset added and z forced to 0.
			transform.position = new Vector3(pos.x, pos.y, 0) + new Vector3(_dragPosOffset.x, _dragPosOffset.y, 0);
			onDragMoveed(pos);
		}
	}

	/// <summary>
	/// 手指松开后检测被抓的物品,并还原返回指定坐标
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp(PointerEventData eventData) {
		// Both flags are cleared together, so no further drag or release is handled until a
		// release path enables grabbing again.
		if (_dragEnabled && _isWraped) {
			_isWraped = false;
			_dragEnabled = false;
			Vector2 pos = Camera.main.ScreenToWorldPoint(eventData.position);
			onFingerUp(pos);

			// When returning to the origin, the follow-up callback is chosen by _isFadeOnRelease
			// and runs when the return animation ends. Otherwise the follow-up runs at once and
			// the element stays where it was dropped.
			if (_isBackToOriginPos) {
				if (!_isFadeOnRelease) {
					doReleaseAction()._overCallFunc = releaseCallfunc;
				}
				else {
					doReleaseAction()._overCallFunc = destoryCallfunc;
				}
			}
			else {
				hidePrompt();
				// The follow-up starts _releaseAction again; runAction ignores that second start
				// while the action is still running.
				if (_releaseAction) {
					_releaseAction.runAction();
				}

				if (!_isFadeOnRelease) {
					releaseCallfunc();
				}
				else {
					destoryCallfunc();
				}
			}
			if (_pointerUpCallFunc != null) {
				_pointerUpCallFunc(_toolId);
			}
		}
	}

	/// <summary>
	/// 用于道具销毁,销毁时间还受到松开动作化的影响
	/// </summary>
	private void destoryCallfunc() {
		// _isFadeOnRelease is consumed here, so _destoryCallfunc fires once for each
		// setFadeOnRelease call.
		if (_isFadeOnRelease) {
			_isFadeOnRelease = false;
			if (_destoryCallfunc != null) {
				_destoryCallfunc(_toolId);
			}
		}
		if (_releaseAction == null) {
			setDragEnable();
		}
		else {
			_releaseAction.runAction();
			// The callback is assigned after the start but is read only when the action stops, so
			// it still takes effect.
			_releaseAction._overCallFunc = setDragEnable;
		}
		changeReleaseSprite();
		Camera.main.GetComponent<MSenceManager>().setSceneEnable();
	}


	/// <summary>
	/// 设置为可用抓取 
	/// </summary>
	public void setDragEnable() {
		_dragEnabled = true;
	}

	/// <summary>
	/// 设置道具不可用
	/// </summary>
	public void setDragDisable() {
		_dragEnabled = false;
	}

    /// <summary>
    /// 设置是否被抓取
    /// </summary>
    /// <param name="isWraped"></param>
    public void setIsWraped(bool isWraped) {
        _isWraped = isWraped;
    }
	/// <summary>
	/// Re-enables grabbing now, or when _releaseAction stops, then restores the original sprite and
	/// re-enables the scene.
	/// </summary>
	private void releaseCallfunc() {
		if (_releaseAction == null) {
			setDragEnable();
		}
		else {
			_releaseAction.runAction();
			_releaseAction._overCallFunc = () => { setDragEnable(); };
		}
		changeReleaseSprite();
		Camera.main.GetComponent<MSenceManager>().setSceneEnable();
	}

	/// <summary>
	/// 改变拖动时的图片
	/// </summary>
	private void changeDragSprite() {
		// Swaps the sprite only when a distinct drag sprite is set. changeReleaseSprite uses the
		// same test, so the two swaps always pair up.
		if(_originSprite != _dragSprite && _dragSprite != null) {
			transform.GetComponent<Image>().sprite = _dragSprite;
		}
	}

	/// <summary>
	/// 改变为释放过后的图片
	/// </summary>
	private void changeReleaseSprite() {
		if (_originSprite != _dragSprite && _dragSprite != null) {
			transform.GetComponent<Image>().sprite = _originSprite;
		}
	}
	/// <summary>
	/// 道具放置后被销毁
	/// </summary>
	public void setFadeOnRelease() {
		_isFadeOnRelease = true;
	}

	/// <summary>
	/// 运行抓取动作
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	private MAction doDragAction(Vector2 pos) {
		// Three kinds (move, scale and rotate) act on this transform with no delay. The float
		// slots carry _dragTime three times and then _dragRotation; the vector slots carry the
		// offset pointer target and then _dragScale.
		playDragSound();
		MGroupAction mAction = gameObject.AddComponent<MGroupAction>();
		mAction._ak_kind = new MGroupAction.ActionKind[3] {
			MGroupAction.ActionKind.AK_posToSimple,
			MGroupAction.ActionKind.AK_scaleSimple,
			MGroupAction.ActionKind.AK_rotateSimple
		};
		mAction._ak_transform = new Transform[3] {
			transform,
			transform,
			transform
		};
		mAction._ak_runTimeDelay = new float[3] {
			0,0,0
		};
		mAction._ak_fPara = new float[4] {
			_dragTime,
			_dragTime,
			_dragTime,
			_dragRotation
		};
		mAction._ak_vec2Para = new Vector2[2] {
			pos + _dragPosOffset,
			_dragScale
		};
		mAction.setAutoDestory(true);
		mAction.runAction();
		changeDragSprite();
		return mAction;
	}

	/// <summary>
	/// 释放时运行
	/// </summary>
	/// <returns></returns>
	public MAction doReleaseAction() {
		// playReleaseSound also mutes the person voices for 5 seconds. Grabbing stays disabled
		// until a release callback enables it again.
		playReleaseSound();
		setDragDisable();
		if (_releaseBeginAction) {
			_releaseBeginAction.runAction();
		}
		if (_audioPlayer) {
			_audioPlayer.PlayOneShot(_releaseSound);
		}

		hidePrompt();
		MGroupAction mAction = gameObject.AddComponent<MGroupAction>();
		// The return-to-origin move sits at index 2, so slots 0 and 1 (scale and rotate) are
		// shared with the other branch. Its duration goes in float slot 3 and its target in vector
		// slot 1.
		if (_isBackToOriginPos) {
			mAction._ak_kind = new MGroupAction.ActionKind[3];
			mAction._ak_transform = new Transform[3];
			mAction._ak_runTimeDelay = new float[3];
			mAction._ak_fPara = new float[4];
			mAction._ak_vec2Para = new Vector2[3];
			mAction._ak_kind[2] = MGroupAction.ActionKind.AK_posToSimple;
			mAction._ak_transform[2] = transform;
			mAction._ak_runTimeDelay[2] = 0;
			mAction._ak_fPara[3] = _releaseTime;
			mAction._ak_vec2Para[1] = _originPos;
		}
		else {
			mAction._ak_kind = new MGroupAction.ActionKind[2];
			mAction._ak_transform = new Transform[2];
			mAction._ak_runTimeDelay = new float[2];
			mAction._ak_fPara = new float[3];
			mAction._ak_vec2Para = new Vector2[1];
		}
		mAction._ak_kind[0] = MGroupAction.ActionKind.AK_scaleSimple;
		mAction._ak_kind[1] = MGroupAction.ActionKind.AK_rotateSimple;
		mAction._ak_transform[0] = transform;
		mAction._ak_transform[1] = transform;
		mAction._ak_runTimeDelay[0] = 0;
		mAction._ak_runTimeDelay[1] = 0;
		mAction._ak_fPara[0] = _releaseTime;
		mAction._ak_fPara[1] = _releaseTime;
		mAction._ak_fPara[2] = _originRotation;
		mAction._ak_vec2Para[0] = _originScale;
		mAction.setAutoDestory(true);
		mAction.runAction();

		// A parallel delay of the same length returns the element to its original parent when the
		// animations finish.
		MDelayAction delayAction = gameObject.AddComponent<MDelayAction>();
		delayAction._duringTime = _releaseTime;
		delayAction.setAutoDestory(true);
		delayAction._overCallFunc = () => {
			transform.SetParent(_originParent);
		};
		delayAction._transform = transform;
		delayAction.runAction();
		// The self-destroying group action is returned so that callers can attach their own over
		// callback.
		return mAction;
	}
	/// <summary>
	/// 道具回到原来位置后被禁用
	/// </summary>
	public void goBackAndDisable() {
		_isWraped = false;
		setDragDisable();
		// destoryCallfunc re-enables grabbing, at once or when the release action ends; here it
		// stays off.
		doReleaseAction()._overCallFunc = () => {
			destoryCallfunc();
			setDragDisable();
			// destoryCallfunc has just started _releaseAction with setDragEnable as its callback;
			// clearing that callback removes the pending re-enable.
			if (_releaseAction) {
				_releaseAction._overCallFunc = null;
			}
		};
	}
	/// <summary>
	/// 道具回到原来位置后被启用
	/// </summary>
	public void goBackAndEnable() {
		_isWraped = false;
		setDragEnable();
		// destoryCallfunc runs after the return animation. It fires _destoryCallfunc only if
		// setFadeOnRelease was called, then re-enables grabbing.
		doReleaseAction()._overCallFunc = destoryCallfunc;
	}

	/// <summary>
	/// 重置为最原始的父类
	/// </summary>
	public void resetParent() {
		// Restores the parent and the scene at once, without animation.
		transform.SetParent(_originParent);
		Camera.main.GetComponent<MSenceManager>().setSceneEnable();
	}

	/// <summary>
	/// 播放抓取声音
	/// </summary>
	private void playDragSound() { 
		// Stops the UI source first so repeated grabs do not stack sounds. The person voice is
		// queued after _dragSoundTime only on alternating calls, and only while voices are not
		// muted.
		_audioUIPlayer.Stop();
		if (!_isPlayPersonSound) {
			_isPlayPersonSound = true;
			_audioUIPlayer.PlayOneShot(_dragSound);

			if (_dragPersonSound && _isSound) {
				MDelayAction delayAction = gameObject.AddComponent<MDelayAction>();
				delayAction._duringTime = _dragSoundTime;
				delayAction.setAutoDestory(true);
				delayAction._overCallFunc = () => {
					_audioPlayer.PlayOneShot(_dragPersonSound);
				};
				delayAction.runAction();
			}
		}
		else {
			_isPlayPersonSound = false;
			_audioUIPlayer.PlayOneShot(_dragSound);
		}
	}
	/// <summary>
	/// 播放释放声音
	/// </summary>
	private void playReleaseSound() {		
		// Every release mutes the voice clips; the release voice clip is scheduled only if they
		// were not muted already.
		bool isSound = _isSound;
		_isSound = false;
		_audioUIPlayer.Stop();
		// The alternation flag is shared with playDragSound. A grab that queued a voice sets it to
		// true, so the next release takes the plain branch and clears it; for example, grab,
		// release, grab plays a voice on both grabs.
		if (!_isPlayPersonSound) {
			_isPlayPersonSound = true;
			_audioUIPlayer.PlayOneShot(_releaseSound);
			if (_releasePersonSound && isSound) {
				_isSound = false;
				MDelayAction delayAction = gameObject.AddComponent<MDelayAction>();
				delayAction._duringTime = _releaseSoundTime;
				delayAction.setAutoDestory(true);
				delayAction._overCallFunc = () => {
					_audioPlayer.PlayOneShot(_releasePersonSound);
				};
				delayAction.runAction();
			}
		}
		else {
			_isPlayPersonSound = false;
			_audioUIPlayer.PlayOneShot(_releaseSound);
		}
	}	
	/// <summary>
	/// Every callback receives _toolId.
	/// </summary>
	public delegate void FixedCallfunc(int index);			// 通用的回调
}
