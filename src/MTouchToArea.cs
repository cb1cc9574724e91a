/*
 * Makes a draggable piece that animates toward the finger on press and then follows it, counting a
 * hit each time the finger enters the box around any area point. Each hit plays the next entry of
 * _fixedAction, and new hits wait until that entry ends. After the last hit, an optional finishing
 * action runs before the return, and _allFixedCallfunc is called. On release the piece returns to
 * _originPosition and _originScale, with input off until the return chain ends.
 */
using UnityEngine;
public class MTouchToArea : MDragable
{
    /// <summary>
    /// Callback type for _allFixedCallfunc; it receives the piece whose last hit was just counted.
    /// </summary>
    public delegate void ALLFixedCallfunc(MTouchToArea drag);
    /// <summary>
    /// 用来标记区域的点
    /// </summary>
    [Header("用来标记区域的点")]
    public Transform[] _areaPoint;

    /// <summary>
    /// 区域点周边有效区域
    /// </summary>
    [Header("区域点周边有效区域")]
    public Vector2[] _dis;

    /// <summary>
    /// 箭头
    /// </summary>
    [Header("箭头")]
    public Transform _arrow;

    /// <summary>
    /// 箭头位置
    /// </summary>
    [Header("箭头位置")]
    public Vector2 _arrowPos;

    /// <summary>
    /// 原始缩放
    /// </summary>
    [Header("原始缩放")]
    public Vector2 _originScale;

    /// <summary>
    /// 抓取时的位置偏移
    /// </summary>
    [Header("抓取时的位置偏移")]
    public Vector2 _posOffsetOnDrag;

    /// <summary>
    /// 抓取时的缩放
    /// </summary>
    [Header("抓取时的缩放")]
    public Vector2 _scaleOffsetOnDrag;

    /// <summary>
    /// 触摸动画
    /// </summary>
    [Header("触摸动画")]
    public MAction[] _fixedAction;

    /// <summary>
    /// 获取动画
    /// </summary>
    [Header("获取动画")]
    public MAction _dragAction;

    /// <summary>
    /// 释放时动画
    /// </summary>
    [Header("释放动画")]
    public MAction _releaseAction;

    /// <summary>
    /// 完成后的动画
    /// </summary>
    [Header("完成后的动画")]
    public MAction _overAction;

    /// <summary>
    /// 完成后的释放动画
    /// </summary>
    [Header("完成后的释放动画")]
    public MAction _fixedReleaseAction;

    /// <summary>
    /// 原始位置是否需要设置
    /// </summary>
    [Header("原始位置是否需要设置")]
    public bool _isOriginPosNedSet;

    /// <summary>
    /// 原始位置
    /// </summary>
    [Header("原始位置")]
    public Vector2 _originPosition;

    /// <summary>
    /// 所有都固定成功后执行的回调
    /// </summary>
    public ALLFixedCallfunc _allFixedCallfunc;

    /// <summary>
    /// 保存的临时的acion
    /// </summary>
    private MAction _tempAction;

    /// <summary>
    /// 原始父对象
    /// </summary>
    private Transform _originParent;

    /// <summary>
    /// 是否已经交换父对象
    /// </summary>
    private bool _initFlag;

    /// <summary>
    /// 已固定的次数
    /// </summary>
    private int _fixedCount;

    /// <summary>
    /// Blocks further hits from the moment one is counted until that hit's fixed action calls
    /// setCanBomb at its end.
    /// </summary>
    private bool _canComb = true;

    protected override void init()
    {
        _originParent = transform.parent;
    }

    protected override void onFingerDown(Vector2 pos)
    {
        doDragAction(pos);
        // The arrow is shown on press only while hits remain, and onDragMoveed hides it again by
        // zeroing its x and y scale.
        if (_arrow != null && _fixedCount < _fixedAction.Length)
        {
            _arrow.transform.localScale = new Vector3(1, 1, 1);
        }
    }


    /// <summary>
    /// Only the hit count is reset; _canComb, the arrow and the stored origin keep their current
    /// values.
    /// </summary>
    public override void onReset()
    {
        _fixedCount = 0;
    }

    protected override void onDragMoveed(Vector2 pos)
    {
        if (_arrow != null)
        {
            _arrow.transform.localScale = new Vector3(0, 0, 1);
        }

        if (_tempAction == null)
        {
            transform.position = new Vector3(pos.x, pos.y, 0) + new Vector3(_posOffsetOnDrag.x, _posOffsetOnDrag.y, 0);
            //检查所有可能固定的点
            if (_fixedCount < _fixedAction.Length&&_canComb)
            {
                // Area points are tested in order and the first whose box holds the finger wins;
                // _dis needs an entry for each point. Example: point (2,3), _dis (0.5,0.5) and
                // finger (2.4,2.8) give offsets (-0.4,0.2), which is inside. The entry played
                // follows _fixedCount, not which point was hit.
                for (int i = 0; i < _areaPoint.Length; i++)
                {
                    Vector2 vec = new Vector2(_areaPoint[i].position.x, _areaPoint[i].position.y) - pos;
                    if (Mathf.Abs(vec.x) <= _dis[i].x && Mathf.Abs(vec.y) <= _dis[i].y)
                    {
                        _canComb = false;
                        _fixedAction[_fixedCount]._overCallFunc = setCanBomb;
                        _fixedAction[_fixedCount].runAction();
                        _fixedCount++;
                        // On the last hit, when _overAction is set, input is switched off and
                        // _overAction is chained after the last fixed action, then ends by
                        // starting the return. The callback fires at once, before those actions
                        // run.
                        if (_fixedCount == _fixedAction.Length)
                        {
                            if (_overAction != null)
                            {
                                setDisble();
                                _fixedAction[_fixedCount - 1]._nextAction = _overAction;
                                _overAction._overCallFunc = doReleaseAction;
                            }

                            if (_allFixedCallfunc != null)
                            {
                                _allFixedCallfunc(this);
                            }
                        }
                        return;
                    }
                }
            }
        }
    }

    void setCanBomb()
    {
        _canComb = true;
    }

    /// <summary>
    /// 手放开时触发
    /// </summary>
    /// <param name="pos"></param>
    protected override void onFingerUp(Vector2 pos)
    {
        if (_tempAction == null)
        {
            
            doReleaseAction();
        }
        else
        {
            // A running pick-up or return action is stopped first so it does not fight the new
            // return; one still waiting for the pick-up action is dropped so it never starts.
            _tempAction.stopAction();
            Destroy(_tempAction);
            doReleaseAction();
        }
        // Input goes off after the return starts and comes back when setEnable ends the chain.
        setDisble();

    }

    /// <summary>
    /// 获取时执行的动画
    /// </summary>
    /// <param name="curPos"></param>
    private void doDragAction(Vector2 curPos)
    {
        if (!_initFlag)
        {
            initData();
            _initFlag = true;
        }



        // Reparenting to the grandparent and back leaves the parent unchanged but moves the piece
        // to the end of its original parent's child list.
        transform.SetParent(_originParent.parent);
        transform.SetParent(_originParent);
        MGroupAction action = gameObject.AddComponent<MGroupAction>();
        action._ak_kind = new MGroupAction.ActionKind[2] { 
            MGroupAction.ActionKind.AK_posToSimple,
            MGroupAction.ActionKind.AK_scaleSimple
        };

        action._ak_transform = new Transform[2] { 
            transform,
            transform
        };

        action._ak_runTimeDelay = new float[2] { 
            0,
            0
        };
        action._ak_fPara = new float[2] { 
            0.2f,
            0.2f
        };
        action._ak_vec2Para = new Vector2[2]{
            curPos+_posOffsetOnDrag,
            _scaleOffsetOnDrag
        };
        action.setAutoDestory(true);
        // With a pick-up action the move starts when it ends; without one it starts now.
        if (_dragAction != null)
        {
            _dragAction._nextAction = action;
            _dragAction.runAction();
        }
        else
        {
            action.runAction();
        }
        // _tempAction is set after the run call; onDragMoveed does not move the piece until this
        // action compares equal to null.
        _tempAction = action;
    }

    /// <summary>
    /// 释放时执行的动画
    /// </summary>
    public void doReleaseAction()
    {

        MGroupAction action = gameObject.AddComponent<MGroupAction>();
        action._ak_kind = new MGroupAction.ActionKind[2] { 
            MGroupAction.ActionKind.AK_posToSimple,
            MGroupAction.ActionKind.AK_scaleSimple
        };
        action._ak_transform = new Transform[2] { 
            transform,
            transform
        };
        action._ak_runTimeDelay = new float[2] { 
            0,
            0
        };
        action._ak_fPara = new float[2] { 
            0.5f,
            0.5f
        };
        action._ak_vec2Para = new Vector2[2]{
            _originPosition,
            _originScale
        };
        // Storing the return as _tempAction makes the next release stop and destroy it if it is
        // still running.
        _tempAction = action;
        action.setAutoDestory(true);
        // Once every fixed action has been counted and _fixedReleaseAction is set, it follows the
        // return instead of _releaseAction; every branch ends with setEnable.
        if (_fixedReleaseAction && _fixedCount == _fixedAction.Length)
        {
            _fixedReleaseAction._overCallFunc = setEnable;
            action._nextAction = _fixedReleaseAction;
            action.runAction();
        }
        else
        {
            if (_releaseAction != null)
            {
                action._nextAction = _releaseAction;
                _releaseAction._overCallFunc = setEnable;
            }
            else
            {
                action._overCallFunc = setEnable;
            }
            action.runAction();
        }


    }
    /// <summary>
    /// 初始化必须要用到的数据
    /// </summary>
    public void initData()
    {
        // The current world position becomes the return target unless the inspector value is
        // marked as set; initData runs only on the first press.
        if (!_isOriginPosNedSet)
        {
            _originPosition = new Vector2(transform.position.x, transform.position.y);
        }
        if (_arrow != null)
        {
            // The arrow is placed at _arrowPos, moved 0.3 to the right in world x.
            _arrow.transform.position = new Vector3(_arrowPos.x + 0.3f, _arrowPos.y, 0);
        }

    }

}
