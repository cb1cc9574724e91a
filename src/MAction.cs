/*
 * Runs timed actions from Unity's per-frame Update. runAction marks the action as running and
 * calls the subclass's initAction. Update then calls updateAction on each unpaused frame until
 * isOver is true, and stopAction ends the action. Actions chain: a starting action also starts
 * _sameTimeAction, and a stopping action fires its over callback and then runs _nextAction, so an
 * action whose _nextAction is itself repeats. MInstantAction does its work inside initAction and
 * reports itself over at once.
 */
using UnityEngine;

public abstract class MAction : MonoBehaviour {
    [Header("执行动作的主体，默认为当前脚本所在的游戏对象")]
    public Transform _transform;
    public ActionOverCallfunc _overCallFunc;
    public ActionOverCallfunc _startCallFunc;
    [Header("后续动作")]
    public MAction _nextAction;
    [Header("需要同时执行的动作")]
    public MAction _sameTimeAction;
    [Header("是否自动销毁")]
    public bool _isAutoDestory = false;

    public AudioClip _UISound;
    public AudioClip _musicSound;

    protected bool _isAction;
    private bool _isPaused;

    protected abstract void initAction();
    protected abstract void updateAction();
    protected abstract bool isOver();

    protected virtual void doOnStop() { }

    public bool isAction() {
        return _isAction;
    }

    public void setAutoDestory(bool isAutoDestory) {
        _isAutoDestory = isAutoDestory;
    }

    /// <summary>
    /// A second call while the action is running is ignored, so a running chain cannot be
    /// restarted. Both sounds play through the MSenceManager found on the main camera.
    /// </summary>
    public void runAction() {
        if (!_isAction) {
            _isAction = true;
            initAction();
            if (_sameTimeAction != null) {
                _sameTimeAction.runAction();
            }
            if (_startCallFunc != null) {
                _startCallFunc();
            }
            if (_UISound != null) {
                Camera.main.gameObject.GetComponent<MSenceManager>()._audioUIPLayer.PlayOneShot(_UISound);
            }
            if (_musicSound != null) {
                Camera.main.gameObject.GetComponent<MSenceManager>()._audioPlayer.PlayOneShot(_musicSound);
            }
        }
	}
	/// <summary>
	/// _isAction is cleared before the callbacks and _nextAction run, so a chain that points back
	/// at this action can start it again inside this call. Destroy removes only this component.
	/// </summary>
	public virtual void stopAction() {
		if (_isAction) {
			_isAction = false;
            doOnStop();
			if (_overCallFunc != null) {
				_overCallFunc();
			}
			if (_nextAction) {
				_nextAction.runAction();
			}
			if (_isAutoDestory) {
                Destroy(this);
            }
        }
    }

    void Start() {
        if(!_transform) {
            _transform = transform;
        }
    }

    void Update() {
        if (_isAction && !_isPaused) {
            updateAction();
            if (isOver()) {
                stopAction();
            }
        }
    }

    public void pause() {
        if (_isAction) {
            _isPaused = true;
        }
    }

    public void resume() {
        if (_isAction) {
            _isPaused = false;
        }
    }

    /// <summary>
    /// 清理自身所有依赖
    /// </summary>
    public void clearSelf() {
        // Dropping the chain and the callbacks means a later stop triggers nothing else, which
        // breaks a loop made by a self-referencing _nextAction.
        _nextAction = null;
        _sameTimeAction = null;
        _startCallFunc = null;
        _overCallFunc = null;
    }

    public delegate void ActionOverCallfunc();
}
public abstract class MInstantAction : MAction {
    protected abstract void doAction();

    /// <summary>
    /// Because this always reports over, an instant action stops on the first Update after
    /// runAction.
    /// </summary>
    protected override bool isOver() {
        return true;
    }
    protected override void initAction() {
        doAction();
    }
    protected override void updateAction() { }
}
