/*
 * Runs one board: it opens and closes through configurable MAction objects, switches its drag
 * objects, buttons and touch handlers off while those actions start, and replays a Spine start
 * animation. Start wires the actions' start and over callbacks, so each open or close action
 * begins by disabling input, and an open re-enables it when it ends. On its first call, openBoard
 * saves the transforms in _needPosTs and runs _firstOpenAction if one is set; later calls restore
 * the saved values before running _openAction. Outside code is told about events through the
 * BoarderCallfunc delegates, each passed _boardId.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class MBoard : MonoBehaviour
{
	/// <summary>
	/// Signature shared by all outward callbacks; this class always passes its own _boardId as the
	/// index.
	/// </summary>
	public delegate void BoarderCallfunc (int index);

	[HeaderAttribute ("编号")]
	public int _boardId;
	[Header ("按钮（可选）")]
	public Button[] _btns;
	[Header ("抓取物（可选）")]
	public MDragObj[] _dragObjs;//抓取物 （可选）
	public MTouchForAction[] _touchForActions;

	[Header ("关闭按钮（可选）")]
	public Button _closeBtn;//关闭按钮 （可选）
	[Header ("打开按钮（可选）")]
	public Button _openBtn;
	[Header ("关闭按钮动作（可选）")]
	public MAction _closeBtnClickAction;
	[Header ("打开按钮动作（可选）")]
	public MAction _openBtnClickAction;

	[Header ("首次入场动作(可选)")]
	public MAction _firstOpenAction;
	[Header ("入场动作")]
	public MAction _openAction;//入场动作
	[Header ("出场动作")]
	public MAction _closeAction;//出场动作
	[Header ("最终出场动作(可选)")]
	public MAction _finalCloseAction;

	[Header ("提示")]
	public MPrompt _prompt;//练习板提示 （可选）
	[Header ("提示位置")]
	public Vector2 _promptPos;//练习板提示 （可选）

	/// <summary>
	/// Set by setSuccessed and cleared on every openBoard; closeBoard reads it to choose whether
	/// the close ends in successCallFunc.
	/// </summary>
	public bool _isSuccessed;
	public SkeletonAnimation _startAnim;
	public float _startAnimTime = 5f;
    public bool _isAnimCircle;
    /// <summary>
    /// Created on each open when _startAnimTime is positive; it hides _startAnim after the delay,
    /// and onCloseFinished stops it if it is still pending.
    /// </summary>
    private MDelayAction _startAnimDelay;

    [Header ("需要重新摆位置的元素")]
    public Transform[] _needPosTs;
    /// <summary>
    /// Local x and y, scale x and y, and z rotation of each _needPosTs entry, captured on the first
    /// openBoard; index-aligned with _needPosTs and reapplied on every later open.
    /// </summary>
    private Vector2[] _neededPOss;
    private Vector2[] _neededScales;
    private float[] _neededRotations;
    private bool _isFirstOpen = true;

    public AudioSource _audioPlayer;
    public AudioSource _audioUIPlayer;

    public BoarderCallfunc _boardCallfunc;
    public BoarderCallfunc _closeFailCallfunc;
    public BoarderCallfunc _closeCallfunc;
    public BoarderCallfunc _onCloseFinnished;
    public BoarderCallfunc _onOpenCallfunc;

    private MAction _mengheiAction;
    public bool _ismengbi = true;

	void Start ()
	{
		_openAction._overCallFunc = openedCallFunc;
		_closeAction._overCallFunc = onCloseFinished;
        _openAction._startCallFunc = setBoraderDisable;
        _closeAction._startCallFunc = setBoraderDisable;
        // The first-open action ends in init instead of openedCallFunc, so drag objects are reset
        // before input comes back.
        if (_firstOpenAction != null)
        {
            _firstOpenAction._overCallFunc = init;
            _firstOpenAction._startCallFunc = setBoraderDisable;
        }
        if (_finalCloseAction != null)
        {
            _finalCloseAction._overCallFunc = onCloseFinished;
            _finalCloseAction._startCallFunc = setBoraderDisable;
        }
		// When a click action is set, the button only runs that action; its over callback, wired
		// below, then calls openBoard or closeBoard after the action finishes.
		if (_openBtn) {
			_openBtn.onClick.AddListener (()=>{
				if(_openBtnClickAction){
					_openBtnClickAction.runAction ();
				}else{
					openBoard ();
				}
			});
		}
		if (_closeBtn) {
			_closeBtn.onClick.AddListener (()=>{
				if(_closeBtnClickAction){
					_closeBtnClickAction.runAction ();
				}else{
					closeBoard ();
				}
			});
		}
		if (_openBtnClickAction) {
			_openBtnClickAction._overCallFunc = openBoard;
		}
		if (_closeBtnClickAction) {
			_closeBtnClickAction._overCallFunc = closeBoard;
		}
        // Subclass hook, called last so it runs after all callbacks are wired.
        initOnCreate();
	}

    public bool flag = true;
    public virtual void initOnCreate()
    {

    }

    /// <summary>
    /// Runs after the first-open action: resets every drag object, performs the normal opened
    /// steps, then links _openAction as the _nextAction of the open button's click action.
    /// </summary>
    private void init()
    {
        for (int i = 0; i < _dragObjs.Length; i++)
        {
            _dragObjs[i].reset();
        }
        this.openedCallFunc();
        if (_openBtnClickAction)
        {
            _openBtnClickAction._nextAction = _openAction;
        }
    }

    void openedCallFunc()
    {
        MPrompt prompt = Camera.main.GetComponent<MSenceManager>()._globalPrompt;
        if (prompt != null)
        {
            prompt.stopPrompt();
        }
        setBoraderEnable();
        onOpened();
        if (_startAnim != null)
        {
            // A positive time plays the animation and schedules a self-destroying MDelayAction
            // that scales _startAnim to zero after that many seconds (5 by default). Zero or
            // negative plays it with no hide timer.
            if (_startAnimTime > 0)
            {
                _startAnim.skeleton.SetToSetupPose();
                _startAnim.state.ClearTracks();
                _startAnim.state.SetAnimation(0, "animation", _isAnimCircle);
                _startAnim.timeScale = 1;
                _startAnimDelay = this.gameObject.AddComponent<MDelayAction>();
                _startAnimDelay._duringTime = _startAnimTime;
                _startAnimDelay._overCallFunc =
    () =>
    {
        _startAnim.transform.localScale = Vector3.zero;
    };
                _startAnimDelay.setAutoDestory(true);
                _startAnimDelay.runAction();
            }
            else
            {
                _startAnim.skeleton.SetToSetupPose();
                _startAnim.state.ClearTracks();
                _startAnim.state.SetAnimation(0, "animation", _isAnimCircle);
                _startAnim.timeScale = 1;
            }
        }
    }

    protected virtual void onOpened()
    {

    }

    /// <summary>
    /// 由离开一块面板去开启另一块面板
    /// </summary>
    /// <param name="other">Other.</param>
    public void changeAnotherBoard(MBoard other)
    {
        _closeAction.runAction();
        MDelayAction delayAction = this.gameObject.AddComponent<MDelayAction>();
        delayAction._duringTime = 0.2f;
        delayAction.setAutoDestory(true);
        delayAction.runAction();
    }

    public void openBoard()
    {
        if (_onOpenCallfunc != null)
        {
            _onOpenCallfunc(_boardId);
        }
        MPrompt prompt = Camera.main.GetComponent<MSenceManager>()._globalPrompt;
        if (prompt != null)
        {
            prompt.stopPrompt();
        }
        // The first open snapshots the layout; later opens restore it, so elements moved during
        // one session start the next one from their saved place.
        if (_isFirstOpen)
        {
            _isFirstOpen = false;
            _neededPOss = new Vector2[_needPosTs.Length];
            _neededScales = new Vector2[_needPosTs.Length];
            _neededRotations = new float[_needPosTs.Length];
            for (int i = 0; i < _needPosTs.Length; i++)
            {
                _neededPOss[i] = new Vector2(_needPosTs[i].localPosition.x, _needPosTs[i].localPosition.y);
                _neededScales[i] = new Vector2(_needPosTs[i].localScale.x, _needPosTs[i].localScale.y);
                _neededRotations[i] = _needPosTs[i].rotation.eulerAngles.z;
            }
            if (_firstOpenAction)
            {
                _firstOpenAction.runAction();
            }
            else
            {
                this._openAction.runAction();
            }
        }
        else
        {
            for (int i = 0; i < _needPosTs.Length; i++)
            {
                _needPosTs[i].localPosition = new Vector3(_neededPOss[i].x, _neededPOss[i].y, 0);
                _needPosTs[i].localScale = new Vector3(_neededScales[i].x, _neededScales[i].y, 1);
                // Rotate turns by the difference between the saved and current z angle; for
                // example, saved 30 and current 90 gives a turn of -60.
                _needPosTs[i].Rotate(new Vector3(0, 0,_neededRotations[i] - _needPosTs[i].rotation.eulerAngles.z ));
            }
            this._openAction.runAction();
        }
        // Cleared so that a success from an earlier session does not send the next close to
        // successCallFunc.
        _isSuccessed = false;

        this.onOpen();
        // While the open action plays, the start animation is shown at scale 100 but frozen at its
        // setup pose with timeScale 0; openedCallFunc later plays it at timeScale 1.
        if (_startAnim != null)
        {
            _startAnim.skeleton.SetToSetupPose();
            _startAnim.state.ClearTracks();
            _startAnim.transform.localScale = Vector3.one * 100;
            _startAnim.state.SetAnimation(0, "animation", _isAnimCircle);
            _startAnim.timeScale = 0;
        }
    }

    public virtual void onOpen()
    {

    }
    public void closeBoard()
    {
        this._closeAction.runAction();
        this.onClose();
        // When the board succeeded, this close action ends in successCallFunc instead of its own
        // callback, which successCallFunc puts back for later closes. _closeFailCallfunc is called
        // on every close, successful or not.
        if (_isSuccessed && _closeCallfunc != null)
        {
            _closeOverCallFunc = this._closeAction._overCallFunc;
            this._closeAction._overCallFunc = this.successCallFunc;
        }
        if (_closeFailCallfunc != null)
        {
            _closeFailCallfunc(_boardId);
        }
    }

    protected virtual void onClose()
    {

    }

    /// <summary>
    /// Holds the close action's own over callback while successCallFunc stands in for it.
    /// </summary>
    private MAction.ActionOverCallfunc _closeOverCallFunc;

    /// <summary>
    /// Puts the saved callback back before anything else, so later closes end normally. It then
    /// notifies _closeCallfunc, and when flag is true it re-enables the scene through
    /// MSenceManager.
    /// </summary>
    void successCallFunc()
    {
        this._closeAction._overCallFunc = _closeOverCallFunc;
        _closeCallfunc(_boardId);
        if (flag)
        {
            Camera.main.GetComponent<MSenceManager>().setSceneEnable();
        }
    }

	/// <summary>
	/// Turns interaction back on for drag objects, button components, touch handlers and the close
	/// button; null entries in _btns and _touchForActions are skipped.
	/// </summary>
	public void setBoraderEnable ()
	{
		for (int i = 0; i < _dragObjs.Length; i++) {
			_dragObjs [i]._dragEnabled = true;
		}
		for (int i = 0; i < _btns.Length; i++) {
			if (_btns [i] != null) {
				_btns [i].enabled = true;
			}
		}
		if (_touchForActions != null) {
			for (int i = 0; i < _touchForActions.Length; i++) {
				if (_touchForActions [i] != null) {
					_touchForActions [i].enabled = true;
				}
			}
		}
		if (_closeBtn) {
			_closeBtn.enabled = true;
		}
	}

	public void onCloseFinished ()
	{
		// Input comes back after a close only when the scene manager has a book board that reports
		// not all successful; without a book board the board stays disabled.
		MBookBoard bookBoard = Camera.main.GetComponent<MSenceManager> ()._bookBoard;
		if (bookBoard != null) {
			if (!bookBoard.getAllSuccessed()) {
				setBoraderEnable ();
			}
		}
		if (this._onCloseFinnished != null) {
			this._onCloseFinnished (_boardId);
		}
        // Stops any pending hide timer and puts the start animation back to a frozen setup pose at
        // scale 100, ready for the next open.
        if (_startAnim != null)
        {
            _startAnim.state.SetAnimation(0, "animation", _isAnimCircle);
            _startAnim.timeScale = 0;

            if (_startAnimDelay != null)
            {
                _startAnimDelay.stopAction();
            }
            _startAnim.skeleton.SetToSetupPose();
            _startAnim.state.ClearTracks();
            _startAnim.transform.localScale = Vector3.one * 100;
            _startAnim.state.SetAnimation(0, "animation", _isAnimCircle);
            _startAnim.timeScale = 0;
        }
	}

	/// <summary>
	/// Wired as the start callback of every open and close action, so nothing can be dragged or
	/// pressed during transitions.
	/// </summary>
	public void setBoraderDisable ()
	{
		for (int i = 0; i < _dragObjs.Length; i++) {
			if (_dragObjs [i] != null) {
				_dragObjs [i]._dragEnabled = false;
			}
		}
		for (int i = 0; i < _btns.Length; i++) {
			if (_btns [i] != null) {
				_btns [i].enabled = false;
			}
		}
		if (_touchForActions != null) {
			for (int i = 0; i < _touchForActions.Length; i++) {
				if (_touchForActions [i] != null) {
					_touchForActions [i].enabled = false;
				}
			}
		}
		if (_closeBtn) {
			_closeBtn.enabled = false;
		}
	}

	/// <summary>
	/// After this, the next closeBoard routes its end through successCallFunc, provided
	/// _closeCallfunc is set.
	/// </summary>
	public void setSuccessed ()
	{
		_isSuccessed = true;
	}
}
