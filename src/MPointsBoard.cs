/*
 * A touch task in which a single drag must pass over every point in _points, repeated
 * _needFixedCount times. Each press clears the point flags. OnDrag converts the pointer to world
 * space and marks each point whose hit box holds it. When every point is marked, the matching
 * _fixedActions entry runs and touch is locked. Then either the board callback fires after the
 * last round, or an MDelayAction waits _timePerTouch before nextTouch unlocks touch. onOpened
 * resets the round count, and onClose cancels a pending delay.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MPointsBoard : MBoard, IPointerDownHandler, IDragHandler {
    [Header("触点")]
    public Transform[] _points;
    [Header("触点有效区域")]
    public Vector2[] _diss; 

    [Header("需接触的次数")]
    public int _needFixedCount = 0;
    [Header("动作")]
    public MAction[] _fixedActions;
    [Header("间隔时间")]
    public float _timePerTouch;

    private int _fixedCount = 0;
    private int _touchedCount = 0;
    private bool[] _isPointFixed;
    private bool _isCantouch = true;
    private MAction _delayAction;

    public override void initOnCreate()
    {
        _isPointFixed = new bool[_points.Length];
    }

    protected override void onOpened()
    {
        _isCantouch = true;
        _fixedCount = 0;
        if (_prompt != null)
        {
            _prompt.setPos(_promptPos);
            _prompt.playPrompt();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_isCantouch)
        {
            resetPoint();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_isCantouch)
        {
            // Once every round is done, drags do nothing until onOpened resets _fixedCount.
            if (_needFixedCount == _fixedCount)
            {
                return;
            }
            Vector2 pos = Camera.main.ScreenToWorldPoint(eventData.position);
            for (int i = 0; i < _points.Length; i++)
            {
                if (!_isPointFixed[i])
                {
                    Vector2 direct = new Vector2(_points[i].position.x, _points[i].position.y) - pos;
                    // The test uses half of each size in each direction. For _diss[i] = (1, 0.5),
                    // the pointer must be within 0.5 horizontally and 0.25 vertically of the
                    // point.
                    if (Mathf.Abs(direct.x) <= _diss[i].x / 2 && Mathf.Abs(direct.y) <= _diss[i].y / 2)
                    {
                        _isPointFixed[i] = true;
                        _touchedCount++;
                    }
                }
            }

            // Points may be crossed in any order within one drag, but lifting and pressing again
            // starts the round over.
            if (_touchedCount == _points.Length)
            {
                if (_fixedActions != null && _fixedActions.Length > _fixedCount)
                {
                    _fixedActions[_fixedCount].runAction();
                }
                resetPoint();
                _fixedCount++;
                if (_prompt != null)
                {
                    _prompt.stopPrompt();
                }

                // Touch stays locked after the final round, since no delay is scheduled to call
                // nextTouch.
                _isCantouch = false;
                if(_fixedCount == _needFixedCount)
                {
                    if (_boardCallfunc != null)
                    {
                        _boardCallfunc(_boardId);
                    }
                }
                else
                {
                    MDelayAction action = gameObject.AddComponent<MDelayAction>();
                    action._duringTime = _timePerTouch;
                    action.setAutoDestory(true);
                    action._overCallFunc = nextTouch;
                    _delayAction = action;
                    action.runAction();
                }
            }
        }
    }

    protected override void onClose()
    {
        if (_prompt != null)
        {
            _prompt.stopPrompt();
        }
        if (_delayAction)
        {
            // Clearing the callback before stopping means a cancelled delay cannot unlock touch or
            // restart the prompt after the board closes.
            _delayAction._overCallFunc = null;
            _delayAction.stopAction();
        }
    }

    public void nextTouch()
    {
        _isCantouch = true;
        if (_prompt != null)
        {
            _prompt.playPrompt();
        }
    }

    public void resetPoint()
    {
        for (int i = 0; i < _points.Length; i++)
        {
            _isPointFixed[i] = false;
        }
        _touchedCount = 0;
    }
}
