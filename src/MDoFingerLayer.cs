/*
 * Implements a touch-the-spots task: the player must press or drag over every transform in _point,
 * each within its own box tolerance in _dis. Pointer events are converted to world space and
 * passed to doOnTouched only while _enable is true, which is from the end of the open animation
 * until success. When every point has been hit, the layer reports success with its index, plays
 * the success action if there is one, and closes. Per-point hits are kept in _isTouched and
 * cleared on each open.
 */
using UnityEngine.UI;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;
using UnityEngine.EventSystems;


/// <summary>
/// 点击指定位置图层
/// </summary>
public class MDoFingerLayer:MLayer,IPointerDownHandler,IDragHandler
{
    /// <summary>
    /// 指定点位置
    /// </summary>
    public Transform[] _point;

    /// <summary>
    /// 指定点误差范围
    /// </summary>
    public Vector2[] _dis;

    /// <summary>
    /// 初始动作
    /// </summary>
    [Header("初始动画")]
    public MAction[] _initAction;

    /// <summary>
    /// 返回动作
    /// </summary>
    [Header("返回动画")]
    public MAction[] _returnAction;

    /// <summary>
    /// 成功动作
    /// </summary>
    [Header("成功动画")]
    public MAction[] _successAction;

    /// <summary>
    /// 是否点击了某个点
    /// </summary>
    private bool[] _isTouched;

    /// <summary>
    /// 图层不可用时，屏蔽点击
    /// </summary>
    protected bool _enable = false;

    /// <summary>
    /// This array is sized once, when the base Start runs, so _point must keep the same length
    /// afterwards.
    /// </summary>
    protected override void initOnCrearte()
    {
        _isTouched = new bool[_point.Length];
    }


    public override void initCallfunc()
    {
        for (int i = 0; i < _point.Length; i++)
        {
            _isTouched[i] = false;
            _point[i].localScale = new Vector3(1, 1, 1);
        }
        _enable = false;
        if (_initAction != null && _initAction.Length > 0)
        {
            // Only the entry at the layer's _index runs, so _initAction needs an entry for that
            // index.
            _initAction[_index].runAction();
        }
    }


    /// <summary>
    /// 图层打开动画结束后执行
    /// </summary>
    protected override void initAfterOpen()
    {
        _enable = true;
        if (_returnAction != null && _returnAction.Length > 0)
        {
            // The return action is chained after the out animation, so a close through the close
            // button plays it.
            _outAction._nextAction = _returnAction[_index];
        }
    }
    


    public void OnPointerDown(PointerEventData eventData)
    {
        if (_enable)
        {
            Vector2 _worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            doOnTouched(_worldPos);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_enable)
        {
            Vector2 _worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            doOnTouched(_worldPos);
        }
    }

    /// <summary>
    /// 用户点击
    /// </summary>
    /// <param name="curPos"></param>
    private void doOnTouched(Vector2 curPos)
    {
        for (int i = 0; i < _point.Length; i++)
        {
            if (!_isTouched[i])
            {
                Vector2 _dragOffPos = curPos - new Vector2(_point[i].position.x, _point[i].position.y);
                // A point counts as hit when the touch lies inside its box. With the point at (2,
                // 3) and _dis (0.5, 0.5), a touch at (2.4, 2.7) gives offsets 0.4 and -0.3, so the
                // point is marked.
                if (Mathf.Abs(_dragOffPos.x) <= _dis[i].x)
                {
                    if (Mathf.Abs(_dragOffPos.y) <= _dis[i].y)
                    {
                        _isTouched[i] = true;
                    }
                }
            }
        }

        bool _isAllTouched = true;
        // Hits persist across events, so points can be touched one at a time. An empty _point
        // array counts as complete on the first touch.
        for (int i = 0; i < _point.Length; i++)
        {
            if (!_isTouched[i])
            {
                _isAllTouched = false;
            }
        }
        if (_isAllTouched)
        {
            if (_successedCallfunc != null)
            {
                _successedCallfunc(_index);
            }
            if (_successAction != null && _successAction.Length > 0)
            {
                _successAction[_index]._overCallFunc= closeLayer;
                _successAction[_index].runAction();
            }
            else
            {
                closeLayer();
            }
            // Clearing _nextAction keeps the return action from following the out animation after
            // success. Setting _enable to false ignores further touches.
            _outAction._nextAction = null;
            _enable = false;
        }
    }
}
