/*
 * Runs a break-and-reassemble puzzle on one object cut into pieces. Before the open animation,
 * each piece is placed at its assembled slot and the crack image is made transparent. After the
 * open animation, a chained sequence waits, brings in the crack, moves each piece to its
 * _brokenPosT spot and then to its _falledPosT pose, and enables each piece when it lands. Each
 * accepted drop calls onFixed, which snaps the piece into place and counts it. The last drop
 * triggers doOutAction, which plays the closing assembly before _allFixedAction.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;

/// <summary>
/// 切分图层，将一个物体进行切分再组合
/// </summary>
public class MTogetherLayer : MLayer
{

    /// <summary>
    /// 碎片合拢位置
    /// </summary>
    [Header("碎片合拢位置")]
    public Transform[] _fixedPosT;

    /// <summary>
    /// 碎片裂开位置
    /// </summary>
    [Header("碎片裂开位置")]
    public Transform[] _brokenPosT;

    /// <summary>
    /// 碎片散落位置
    /// </summary>
    [Header("碎片散落位置")]
    public Transform[] _falledPosT;

    /// <summary>
    /// 碎片
    /// </summary>
    [Header("碎片")]
    public MDragToPos[] _pieces;

    /// <summary>
    /// 用于提示的戒指
    /// </summary>
    [Header("用于提示的戒指")]
    public Transform _showRing;

    /// <summary>
    /// 裂纹
    /// </summary>
    [Header("裂纹")]
    public Image _brokenLine;

    /// <summary>
    /// 全部归位后的动作
    /// </summary>
    [Header("全部归位后的动作")]
    public MAction _allFixedAction;

    /// <summary>
    /// 抓取碎片时的位置偏移
    /// </summary>
    [Header("抓取碎片时的位置偏移")]
    public Vector2 _posOffsetOnDrag;

    /// <summary>
    /// 抓取碎片时的缩放
    /// </summary>
    [Header("抓取碎片时的缩放")]
    public Vector2 _scaleOffsetOnDrag;

    /// <summary>
    /// 距离目标位置的有效距离
    /// </summary>
    [Header("距离目标位置的有效距离")]
    public Vector2 _fixedPosDis;

    /// <summary>
    /// 已固定数量
    /// </summary>
    private int _fixedCount;

    protected override  void initOnCrearte()
    {
        
    }


    public override void initCallfunc()
    {
        for (int i = 0; i < _pieces.Length; i++)
        {
            // The slot's local position is copied, so the piece lands on the slot only when both
            // sit in the same parent space. Z is set to 0.
            _pieces[i].transform.localPosition = new Vector3(_fixedPosT[i].transform.localPosition.x, _fixedPosT[i].transform.localPosition.y, 0);

            _pieces[i]._fixedDis = new Vector2[1];
            _pieces[i]._fixedDis[0] = _fixedPosDis;
            _pieces[i]._dragToPosCallfunc = onFixed;
        }

        if (_brokenLine != null)
        {
            // Only alpha is set to 0, and the RGB values are kept.
            _brokenLine.color = new Color(_brokenLine.color.r, _brokenLine.color.g, _brokenLine.color.b, 0);
        }

        _fixedCount = 0;
    }


    /// <summary>
    /// 图层打开动画结束后执行
    /// </summary>
    protected override void initAfterOpen()
    {
        // Scale 1 and zero Z rotation are set first. The sequence below then animates each piece
        // to the scale and angle of _falledPosT.
        for (int i = 0; i < _pieces.Length; i++)
        {
            _pieces[i].transform.localScale = new Vector3(1, 1, 1);
            _pieces[i].transform.Rotate(new Vector3(0, 0, -_pieces[i].transform.eulerAngles.z));
            _pieces[i]._target = new Transform[1];
            _pieces[i]._target[0] = _fixedPosT[i];
            _pieces[i]._posOffsetOnDrag = _posOffsetOnDrag;
            _pieces[i]._scaleOffsetOnDrag = _scaleOffsetOnDrag;
            _pieces[i].reset();
            // _originScale is the scatter scale, the scale the piece has when it lands and is
            // enabled.
            _pieces[i]._originScale = _falledPosT[i].localScale;
        }

        // Chain head: a 1 s delay, followed by a colour step on the crack (0.5 s, alpha target 1)
        // when a crack exists. _nextAction tracks the last link so the next step can be attached
        // to it.
        MDelayAction _mDelay = gameObject.AddComponent<MDelayAction>();
        _mDelay.setAutoDestory(true);
        _mDelay._duringTime = 1;
        MAction _nextAction = null;
        if (_brokenLine != null)
        {
            MColorSimpleAction _mBrokenLineColorSimple = _brokenLine.gameObject.AddComponent<MColorSimpleAction>();
            _mBrokenLineColorSimple.setAutoDestory(true);
            _mBrokenLineColorSimple._duringTime = 0.5f;
            _mBrokenLineColorSimple._alphaTarget = 1;
            _mBrokenLineColorSimple._colorTarget = new Vector3(1, 1, 1);
            _mDelay._nextAction = _mBrokenLineColorSimple;
            _nextAction = _mBrokenLineColorSimple;
        }
        else
        {
            _nextAction = _mDelay;
        }
        for (int i=0;i<_pieces.Length;i++)
        {
            MSimpleMoveTo _mMoveTo = _pieces[i].gameObject.AddComponent<MSimpleMoveTo>();
            _mMoveTo._duringTime = 0.2f;
            _mMoveTo._targetPosition = new Vector3(_brokenPosT[i].position.x, _brokenPosT[i].position.y, 0);
            _mMoveTo.setAutoDestory(true);

            MSimpleMoveTo _mMoveToTarget = _pieces[i].gameObject.AddComponent<MSimpleMoveTo>();
            _mMoveToTarget._duringTime = 1;
            _mMoveToTarget._targetPosition = new Vector3(_falledPosT[i].position.x, _falledPosT[i].position.y, 0);
            _mMoveToTarget.setAutoDestory(true);

            MScaleSimpleAction _mScaleSimple = _pieces[i].gameObject.AddComponent<MScaleSimpleAction>();
            _mScaleSimple._duringTime = 1;
            _mScaleSimple._targetScale= new Vector3(_falledPosT[i].localScale.x, _falledPosT[i].localScale.y,1);
            _mScaleSimple.setAutoDestory(true);

            MRotateSimpleAction _mRotateSimple = _pieces[i].gameObject.AddComponent<MRotateSimpleAction>();
            _mRotateSimple._duringTime = 1;
            _mRotateSimple._targetRotate = _falledPosT[i].eulerAngles.z;
            _mRotateSimple.setAutoDestory(true);

            // For each piece, a 0.2 s move to the broken spot is followed by a 1 s move to the
            // scatter spot, with scale and rotation attached through _sameTimeAction. setEnable
            // runs when the scatter move ends.
            _mMoveTo._nextAction = _mMoveToTarget;
            _mMoveToTarget._overCallFunc = _pieces[i].setEnable;
            _mMoveToTarget._sameTimeAction = _mScaleSimple;
            _mScaleSimple._sameTimeAction = _mRotateSimple;

            // The first piece's move is the _nextAction of the chain head. Each later piece's move
            // is attached to the previous piece's move through _sameTimeAction.
            if (i == 0)
            {
                _nextAction._nextAction = _mMoveTo;
            }
            else
            {
                _nextAction._sameTimeAction = _mMoveTo;
            }

            _nextAction = _mMoveTo;

            _mDelay.runAction();
        }

    }



    /// <summary>
    /// 碎片归位回调
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="drag"></param>
    private void onFixed(Vector2 pos, MDragToPos drag)
    {
        // The dropped piece gets a move to pos, the position passed to this callback, and a rotate
        // step. The float parameters are 0.5, 0.5 and 0, with no delays.
        MGroupAction _group = gameObject.AddComponent<MGroupAction>();
        _group._ak_kind = new MGroupAction.ActionKind[2];
        _group._ak_kind[0] = MGroupAction.ActionKind.AK_posToSimple;
        _group._ak_kind[1] = MGroupAction.ActionKind.AK_rotateSimple;
        _group._ak_transform = new Transform[2];
        _group._ak_transform[0] = drag.transform;
        _group._ak_transform[1] = drag.transform;
        _group._ak_runTimeDelay = new float[2];
        _group._ak_runTimeDelay[0] = 0;
        _group._ak_runTimeDelay[1] = 0;
        _group._ak_fPara = new float[3];
        _group._ak_fPara[0] = 0.5f;
        _group._ak_fPara[1] = 0.5f;
        _group._ak_fPara[2] = 0;
        _group._ak_vec2Para = new Vector2[1];
        _group._ak_vec2Para[0] = pos;
        _group.runAction();
        _group.setAutoDestory(true);
        drag.setDisble();
        drag.reset();
        _fixedCount++;
        // When the last piece lands, the close button is disabled and doOutAction is attached to
        // the end of this snap animation.
        if (_fixedCount >= _pieces.Length)
        {
            _closeBtn.enabled = false;
            _group._overCallFunc = doOutAction;
        }
    }
    
    /// <summary>
    /// 全部碎片归位
    /// </summary>
    private void doOutAction()
    {
        // Scaling the ring to zero hides it.
        _showRing.localScale = new Vector3(0, 0, 0);
        // The first piece's parent is reparented to its own grandparent.
        _pieces[0].transform.parent.SetParent(_pieces[0].transform.parent.parent.parent);

        MGroupAction _group = gameObject.AddComponent<MGroupAction>();
        _group.setAutoDestory(true);
        _group._nextAction = _allFixedAction;
        // The finishing animation fades the crack, if there is one, and moves each piece to its
        // assembled position, then runs _allFixedAction. Parameters are read by MGroupAction in
        // kind order; without a crack the colour step only uses up its parameters.
        _group._ak_kind = new MGroupAction.ActionKind[_pieces.Length + 1];
        // With 3 pieces this gives 4 kinds, 4 transforms and 4 delays, 5 floats (two for the
        // colour step and one per move) and 3 target positions. The single Vector3 (1, 1, 1)
        // belongs to the colour step.
        _group._ak_kind[0] = MGroupAction.ActionKind.AK_colorSimple;

        _group._ak_transform = new Transform[_pieces.Length + 1];
        _group._ak_transform[0] = _brokenLine != null ? _brokenLine.transform : null;

        _group._ak_runTimeDelay = new float[_pieces.Length + 1];
        _group._ak_runTimeDelay[0] = 0;

        _group._ak_fPara = new float[_pieces.Length + 2];
        _group._ak_fPara[0] = 1;
        _group._ak_fPara[1] = 0;

        _group._ak_vec2Para = new Vector2[_pieces.Length];
        for (int i = 0; i < _pieces.Length; i++)
        {
            _group._ak_kind[i + 1] = MGroupAction.ActionKind.AK_posToSimple;
            _group._ak_transform[i + 1] = _pieces[i].transform;
            _group._ak_runTimeDelay[i + 1] = 0;
            // Each move reads one float, 1, together with its target position from _fixedPosT[i].
            _group._ak_fPara[i + 2] = 1;
            _group._ak_vec2Para[i] = new Vector2(_fixedPosT[i].position.x, _fixedPosT[i].position.y);
        }

        _group._ak_vec3Para = new Vector3[1];
        _group._ak_vec3Para[0] = new Vector3(1, 1,1);

        _group.runAction();
    }

}
