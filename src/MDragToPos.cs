/*
 * Drag-and-drop for scene objects. MDragable takes EventSystems pointer events, converts them to
 * world points through the main camera and passes them on only while _enabled, with _wraped
 * pairing each accepted down with its drag and up events. It also plays sounds and shows prompts.
 * MDragToPos animates the object to the finger, follows it, and checks unfixed targets on each
 * move through the doOnIndex and getFixed hooks. When all targets are fixed it runs _overAction
 * and _allFixedCallfunc. On release it animates home and stays disabled until that finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class MDragable : MonoBehaviour, IPointerDownHandler,IDragHandler,IPointerUpHandler{
	public delegate void DragCallfunc( int index );
	[Header("是否可用")]  
	public bool       _enabled;
	public AudioSource _audioPlayer;
	public AudioSource _audioUIPlayer;
	public AudioClip   _dragSound;
	public AudioClip   _dragPersonSound;
	public AudioClip   _releaseSound;
	public AudioClip   _releasePersonSound;
	public float       _dragSoundTime = 0.5f;
	public float       _releaseSoundTime = 0.5f;
	public int		   _dragId;
	/// <summary>
	/// Flipped by every playDragSound and playReleaseSound call, and only calls that find it false
	/// queue the delayed voice clip. With down and up in turn, the drag call queues its clip and
	/// the release call does not.
	/// </summary>
	bool               _isPlayPersonSound = false;
	[Header("提示")]
	public MPrompt[]   _arrows;
	[Header("提示位置")]
	public Vector2[]   _arrowsPos;
	public DragCallfunc _dragCallfunc;
	/// <summary>
	/// True between an accepted pointer-down and its pointer-up; subclasses clear it so the pending
	/// pointer-up skips onFingerUp.
	/// </summary>
	protected bool           _wraped = false;
	protected virtual void onDragMoveed( Vector2 pos ) {}
	private void Start(){
		init ();
	}     
	public void reset(){
		_wraped = false;
		onReset ();
	}	
	public abstract void onReset ();
		//初始化
	protected abstract void init();
	//按下时
	protected abstract void onFingerDown( Vector2 pos );
	//松开时
	protected abstract void onFingerUp( Vector2 pos );
	public void OnPointerDown(PointerEventData eventData){
		if (_enabled && !_wraped) {
			if (_dragCallfunc != null) {
				_dragCallfunc(_dragId);
			}
			playDragSound();
			onFingerDown ((Vector2)Camera.main.ScreenToWorldPoint (eventData.position));
			_wraped = true;
			// _arrowsPos needs at least as many entries as _arrows.
			for(int i=0; i< _arrows.Length; i++ ){
				_arrows[i].setPos(_arrowsPos[i]);
				_arrows[i].playPrompt();
			}
		}
	}
	public void OnDrag(PointerEventData eventData){
		if (_enabled && _wraped) {
			onDragMoveed((Vector2)Camera.main.ScreenToWorldPoint(eventData.position));
		}
	}
	public void OnPointerUp(PointerEventData eventData){
		if (_enabled && _wraped) {
			playReleaseSound();
			onFingerUp((Vector2)Camera.main.ScreenToWorldPoint(eventData.position));
			_wraped = false;
			for(int i=0; i< _arrows.Length; i++ ){
				_arrows[i].stopPrompt();
			}
		}
	}
	public void setEnable(){
		_enabled = true;
	}
	public void setDisble(){
		_enabled = false;
	}
	private void playDragSound(){
		_audioUIPlayer.Stop ();
		if( !_isPlayPersonSound )
		{
			_isPlayPersonSound = true;
			_audioUIPlayer.PlayOneShot(_dragSound);
			if(_dragPersonSound){
				// The voice clip follows the click after _dragSoundTime seconds, through a delay
				// action added to this object and marked auto-destroy.
				MDelayAction delayAction = gameObject.AddComponent<MDelayAction>();
				delayAction._duringTime = _dragSoundTime;
				delayAction.setAutoDestory(true);
				delayAction._overCallFunc = ()=>{
					_audioPlayer.PlayOneShot(_dragPersonSound);
				};
				delayAction.runAction();
			}
		}else{
			_isPlayPersonSound = false;
			_audioUIPlayer.PlayOneShot(_dragSound);
		}
	}
	private void playReleaseSound(){
		_audioUIPlayer.Stop ();
		if( !_isPlayPersonSound )
		{
			_isPlayPersonSound = true;
			_audioUIPlayer.PlayOneShot(_releaseSound);
			if(_releasePersonSound){
				MDelayAction delayAction = gameObject.AddComponent<MDelayAction>();
				delayAction._duringTime = _releaseSoundTime;
				delayAction.setAutoDestory(true);
				delayAction._overCallFunc = ()=>{
					_audioPlayer.PlayOneShot(_releasePersonSound);
				};
				delayAction.runAction();
			}
		}else{
			_isPlayPersonSound = false;
			_audioUIPlayer.PlayOneShot(_releaseSound);
		}
	}
}

public class MDragToPos : MDragable {
	public delegate void FixedCallfunc( Vector2 pos, MDragToPos drag );
	public delegate void ALLFixedCallfunc( MDragToPos drag );

    [Header("目标")]
	public Transform[]       _target;
	[Header("原始缩放")]
	public Vector2      	 _originScale;
	[Header("目标位置有效距离")]
	public Vector2[]      _fixedDis;
	[Header("抓取时的位置偏移")]
	public Vector2        _posOffsetOnDrag;
	public float          _rotateOffsetOnDrag;
	[Header("抓取时的缩放")]
	public Vector2        _scaleOffsetOnDrag;
	[Header("完成后的动作")]
	public MAction		  _overAction;

	/// <summary>
	/// One flag per target, created by initData on the first touch, by setIsFixed or by onReset.
	/// </summary>
	protected bool[]             _isFixed;

	public FixedCallfunc           _dragToPosCallfunc;
	public ALLFixedCallfunc        _allFixedCallfunc;
	/// <summary>
	/// Holds the pickup or return move last started. onDragMoveed follows the finger only while
	/// this compares equal to null, which for a Unity object includes after it is destroyed.
	/// </summary>
	private MAction    _tempAction;
	[Header("获取动画")]
	public MAction     		_dragAction;
	[Header("释放动画")]
	public MAction     		_releaseAction;
	[Header("完成后的释放动画")]
	public MAction     		_fixedReleaseAction;

	private Transform   _originParent;

	private bool        _initFlag = false;
	[Header("原始位置是否需要设置")]
	public bool _isOriginPosNedSet = false;
	[Header("原始位置")]
	public Vector2      _originPosition;

	protected virtual void onDragStart(){}
	protected override void init(){
        _originParent = transform.parent;
	}
	public void setOriginPos( Vector2 pos){
		_originPosition = pos;
	}
	public void setIsFixed(){
		_isFixed = new bool[_target.Length];
	}
	protected override void onFingerDown( Vector2 pos ) {
		onDragStart ();
		doDragAction (pos);
	}
	protected override void onDragMoveed( Vector2 pos ){
		if (_tempAction == null) {
			transform.position = new Vector3 (pos.x, pos.y, 0f) +
				new Vector3 (_posOffsetOnDrag.x, _posOffsetOnDrag.y, 0f);
			for (int i=0; i<_target.Length; i++) {
				if (!_isFixed [i]) {
					// Distance is taken from the finger, not from the offset object. Example:
					// target (2, 1), range (0.5, 0.5) and finger (2.3, 0.8) give dis (-0.3, 0.2),
					// which is inside.
					Vector2 dis = new Vector2 (_target [i].position.x, _target[i].position.y) - pos;
					if (Mathf.Abs (dis.x) <= _fixedDis [i].x &&
						Mathf.Abs (dis.y) <= _fixedDis [i].y) {
						if(_arrows.Length > 0 ){
							_arrows[0].stopPrompt();
						}
						doOnIndex (i);
						if(_arrows.Length > 0 ){
							_arrows[0].stopPrompt();
						}
						// Subclasses decide here whether the hit completes the target; the base
						// returns true.
						_isFixed [i] = getFixed (i);
						if (_isFixed [i]) {
							if (_isFixed [i]) {
								bool isAllFixed = true;
								for (int j=0; j<_isFixed.Length; j++) {
									if (!_isFixed [j]){
										isAllFixed = false;
									}
								}
								if (isAllFixed) {
									if (_overAction != null) {
										_overAction.runAction ();
									}
									if (_allFixedCallfunc != null) {
										_allFixedCallfunc ( this);
									}
								}
							}
						}
						// At most one target is handled per move event.
						return;
					}
				}
			}
		}
	}
	protected override void onFingerUp( Vector2 pos ){
		// Stops a pickup move that is still running so the return move does not compete with it.
		if (_tempAction) {
			_tempAction.stopAction ();
			Destroy (_tempAction);
		}
		doReleaseAction ();
		// The object stays disabled until the return or fixed-release animation calls setEnable.
		setDisble ();
	}
	protected virtual void doOnIndex( int index){
		if (_dragToPosCallfunc != null) {
			_dragToPosCallfunc (new Vector2 (_target[index].position.x, _target[index].position.y), this);
		}
	}
	protected virtual bool getFixed( int index ){
		return true;
	}
	public override void onReset ()
	{
		if (_isFixed == null) {
			_isFixed = new bool[_target.Length];
		}
		for (int i=0; i<_isFixed.Length; i++) {
			_isFixed[i] = false;
		}
	}
	private void doDragAction( Vector2 curPos ){
		// initData runs once, so the origin is captured where the object sits at first touch
		// unless _isOriginPosNedSet is set.
		if (!_initFlag) {
			initData ();
			_initFlag = true;
		}
		if (_arrows != null && _arrows.Length > 0) {
			for(int i=0; i< _target.Length; i++ ){
				if(!_isFixed[i])
					_arrows[i].transform.localScale = new Vector3(1f, 1f , 1f);
			}
		}
        // Reparenting away and back makes the object the last sibling under its parent.
        transform.SetParent(_originParent.parent);
        transform.SetParent(_originParent);

        MGroupAction dragAction = gameObject.AddComponent<MGroupAction>();

		dragAction._ak_kind = new MGroupAction.ActionKind[]{ MGroupAction.ActionKind.AK_posToSimple,
			MGroupAction.ActionKind.AK_scaleSimple, MGroupAction.ActionKind.AK_rotateSimple };
		dragAction._ak_transform = new Transform[]{ transform, transform, transform };
		dragAction._ak_runTimeDelay = new float[]{ 0f,0f,0f };

		dragAction._ak_fPara = new float[]{ 0f,0f, 0f , _rotateOffsetOnDrag};
		dragAction._ak_vec2Para = new Vector2[]{ curPos + _posOffsetOnDrag, _scaleOffsetOnDrag};
		dragAction.setAutoDestory (true);

		// With a pickup animation the move starts when it ends; without one it starts now.
		if (_dragAction != null) {
			_dragAction._nextAction = dragAction;
			_dragAction.runAction ();
		} else {
			dragAction.runAction ();
		}
		// Remembered so release can stop the pickup move if it is still running, or drop it if it
		// still waits for the pickup animation.
		_tempAction = dragAction;
	}
	/// <summary>
	/// Called from onFingerUp, and by MDragForWait on a drag it waited for.
	/// </summary>
	public void doReleaseAction(){
		if ( _fixedReleaseAction != null) {
			bool temp = true;
			// With no targets the loop leaves temp true, so the fixed-release path is taken.
			for(int i=0; i<_isFixed.Length; i++ ){
				if(!_isFixed[i]){
					temp = false;
				}
			}
			if (temp) {
				// When every target is fixed, this animation replaces the return move and
				// re-enables the object when it completes.
				_fixedReleaseAction._overCallFunc = setEnable;
				_fixedReleaseAction.runAction();
				return;
			}
		}
		MGroupAction resetAction = gameObject.AddComponent<MGroupAction>();
		resetAction._ak_kind = new MGroupAction.ActionKind[]{ MGroupAction.ActionKind.AK_posToSimple,
			MGroupAction.ActionKind.AK_scaleSimple, MGroupAction.ActionKind.AK_rotateSimple };
		resetAction._ak_transform = new Transform[]{ transform, transform, transform };
		resetAction._ak_runTimeDelay = new float[]{ 0f,0f,0f };
		resetAction._ak_fPara = new float[]{ 0.5f,  0.5f, 0.5f ,  0};
		resetAction._ak_vec2Para = new Vector2[]{ _originPosition, _originScale};
		// With a _releaseAction, that action runs after the return and re-enables this object.
		// Without one, the return itself re-enables the scene and this object.
		if (_releaseAction != null) {
			resetAction._nextAction = _releaseAction;
			_releaseAction._overCallFunc = setEnable;
		} else {
			resetAction._overCallFunc = ()=>{
				Camera.main.GetComponent<MSenceManager>().setSceneEnable();
				setEnable();
			};
		}
		// Tracked so a later onFingerUp can stop this return if it is still running.
		_tempAction = resetAction;
		resetAction.setAutoDestory (true);
		resetAction.runAction ();
	}
	public virtual void initData(){
		if(!_isOriginPosNedSet)
			_originPosition = new Vector2(transform.position.x, transform.position.y );
		// Freshly allocated, so every flag is false and every target's arrow is set up below.
		_isFixed = new bool[_target.Length];
		if (_arrows != null && _arrows.Length > 0) {
			for(int i=0; i< _target.Length; i++ ){
				if(!_isFixed[i])
				{
					MAction[] actions = _arrows[i].GetComponents<MAction>();
					for(int j=0; j< actions.Length; j++ ){
						actions[j].pause ();
					}
					// Each arrow sits 0.3 right of its target, at the top edge of the catch range.
					// Its actions are paused while it is moved and resumed in the next loop.
					_arrows[i].transform.position = new Vector3(
						_target[i].position.x + 0.3f,
						_target[i].position.y + _fixedDis[i].y,
						0f
						);
					_arrows[i].transform.localScale = new Vector3(1f, 1f , 1f);
				}
			}
		}

		if (_arrows != null && _arrows.Length > 0) {
			for(int i=0; i< _target.Length; i++ ){
				if(!_isFixed[i]){
					MAction[] actions = _arrows[i].GetComponents<MAction>();
					for(int j=0; j< actions.Length; j++ ){
						actions[j].resume();
					}
				}
			}
		}
	}

}
