/*
 * Drives a collect puzzle in which each scattered piece is dragged back onto its own slot. After
 * the open animation, initAfterOpen gives piece i the slot _fixedPosT[i], the scatter pose
 * _falledPosT[i], the shared drag offset, drag scale and tolerance, and two callbacks, then starts
 * the prompt. Dragging a piece calls dragCallfunc, which runs a container action and puts a
 * transform back where the base layer saved it. An accepted drop calls onFixed, which animates the
 * piece into its slot, takes it out of play and counts it. When the count reaches the number of
 * pieces, the last snap animation hands over to doOutAction.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using LitJson;
using System.Security.Cryptography;


/// <summary>
/// 收集图层，若干个物体进行拖拽归位
/// </summary>
public class MCollectLayer : MLayer
{
    /// <summary>
    /// 碎片位置
    /// </summary>
    [Header("碎片位置")]
    public Transform[] _fixedPosT;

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
    /// 提示
    /// </summary>
    public MPrompt _prompt;

    /// <summary>
    /// 提示位置
    /// </summary>
    public Vector2 _promptPos;

    /// <summary>
    /// 每个碎片归位后的动作
    /// </summary>
    public MAction[] _contennerActions;

    /// <summary>
    /// 抓取碎片的id和该碎片在图层中的id
    /// </summary>
    public int[] _indexs;
    
    /// <summary>
    /// 已固定数量
    /// </summary>
    private int _fixedCount;

    protected override void initOnCrearte()
    {
    }


    public override void initCallfunc()
    {
    }


    /// <summary>
    /// 图层打开动画结束后执行
    /// </summary>
    protected override void initAfterOpen()
    {
        // _fixedPosT and _falledPosT need at least as many entries as _pieces, because entry i of
        // each is read for piece i.
        for (int i = 0; i < _pieces.Length; i++)
        {
            // Each piece gets a one-element tolerance array and a one-element target array, so it
            // has exactly one slot, _fixedPosT[i], with the layer-wide _fixedPosDis as its
            // tolerance.
            _pieces[i]._fixedDis = new Vector2[1];
            _pieces[i]._fixedDis[0] = _fixedPosDis;
            _pieces[i]._dragToPosCallfunc = onFixed;
            _pieces[i]._dragCallfunc = dragCallfunc;
            // The piece's position in _pieces is stored as its _dragId. dragCallfunc takes an int
            // index and looks it up in _indexs.
            _pieces[i]._dragId = i;
            _pieces[i].transform.localScale = _falledPosT[i].localScale;
            // Rotating by minus the current Z angle brings the piece back to zero Z rotation
            // before it is repositioned. For example, a piece left at 30° is turned by -30°.
            _pieces[i].transform.Rotate(new Vector3(0, 0, -_pieces[i].transform.eulerAngles.z));
            _pieces[i]._target = new Transform[1];
            _pieces[i]._target[0] = _fixedPosT[i];
            _pieces[i]._posOffsetOnDrag = _posOffsetOnDrag;
            _pieces[i]._scaleOffsetOnDrag = _scaleOffsetOnDrag;
            // reset runs before _originScale and the transform are written, so the piece ends with
            // the scatter scale, position and angle set below.
            _pieces[i].reset();
            _pieces[i]._originScale = _falledPosT[i].localScale;
            // Z is forced to 0, so every piece lies in the same plane whatever depth the scatter
            // transform has.
            _pieces[i].transform.position = new Vector3(_falledPosT[i].position.x, _falledPosT[i].position.y, 0);
            _pieces[i].transform.localScale = new Vector3(_falledPosT[i].localScale.x, _falledPosT[i].localScale.y, 1);
            // Rotate adds to the current rotation. The Z delta turns the piece to the scattered
            // angle.
            _pieces[i].transform.Rotate(new Vector3(0, 0, _falledPosT[i].eulerAngles.z - _pieces[i].transform.eulerAngles.z));
            // Pieces are enabled only after they sit at their scatter pose.
            _pieces[i].setEnable();
        }

        // The counter is cleared on every open, so reopening the layer starts a fresh round.
        _fixedCount = 0;

        _prompt.setPos(_promptPos);
        _prompt.playPrompt();
    }



    /// <summary>
    /// 拖拽回调
    /// </summary>
    /// <param name="index"></param>
    private void dragCallfunc(int index)
    {
        // index is looked up in _indexs to choose both the container action and the transform to
        // restore. _poss holds that transform's local position as captured in MLayer.Start, so the
        // container snaps back to its starting place whenever a piece is dragged.
        _contennerActions[_indexs[index]].runAction();
        _needTransForm[_indexs[index]].localPosition = new Vector2(_poss[_indexs[index]].x, _poss[_indexs[index]].y);
    }



    /// <summary>
    /// 碎片归位回调
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="drag"></param>
    private void onFixed(Vector2 pos, MDragToPos drag)
    {
        // The prompt stops on the first accepted drop and starts again only on the next open.
        _prompt.stopPrompt();
        for (int i = 0; i < _pieces.Length; i++)
        {
            // Pieces are matched by reference. The loop breaks after the match, so one drop counts
            // one piece.
            if (_pieces[i] == drag)
            {
                // 卡牌吸附动画
                MGroupAction _group = gameObject.AddComponent<MGroupAction>();
                // _ak_kind, _ak_transform and _ak_runTimeDelay have one entry per step: move,
                // rotate and scale, all on the dropped piece and all with zero delay. _ak_fPara
                // and _ak_vec2Para hold four values each, taken from the slot's angle, position
                // and scale and from the piece's current position and scale.
                _group._ak_kind = new MGroupAction.ActionKind[3];
                _group._ak_kind[0] = MGroupAction.ActionKind.AK_posToSpring;
                _group._ak_kind[1] = MGroupAction.ActionKind.AK_rotateSimple;
                _group._ak_kind[2] = MGroupAction.ActionKind.AK_scaleSpring;
                _group._ak_transform = new Transform[3];
                _group._ak_transform[0] = drag.transform;
                _group._ak_transform[1] = drag.transform;
                _group._ak_transform[2] = drag.transform;
                _group._ak_runTimeDelay = new float[3];
                _group._ak_runTimeDelay[0] = 0;
                _group._ak_runTimeDelay[1] = 0;
                _group._ak_runTimeDelay[2] = 0;
                _group._ak_fPara = new float[4];
                _group._ak_fPara[0] = 0.5f;
                _group._ak_fPara[1] = 0.5f;
                _group._ak_fPara[2] = drag._target[0].eulerAngles.z;
                _group._ak_fPara[3] = 0.5f;
                _group._ak_vec2Para = new Vector2[4];
                _group._ak_vec2Para[0] = new Vector2(drag._target[0].position.x, drag._target[0].position.y);
                // This entry is the piece's current position raised by one world unit.
                _group._ak_vec2Para[1] = new Vector2(drag.transform.position.x, drag.transform.position.y) + new Vector2(0, 1f);
                _group._ak_vec2Para[2] = new Vector2(drag._target[0].localScale.x, drag._target[0].localScale.y);
                // This entry is 1.2 times the piece's current scale, so (0.5, 0.5) gives (0.6,
                // 0.6).
                _group._ak_vec2Para[3] = drag.transform.localScale * 1.2f;
                _group.runAction();
                _group.setAutoDestory(true);
                // The piece is disabled and reset as soon as its snap animation starts, which
                // takes it out of play.
                drag.setDisble();
                drag.reset();
                _fixedCount++;
                // With three pieces, the third drop raises _fixedCount to 3 and ends the round.
                // The close button is turned off so it cannot be clicked during the finish.
                if (_fixedCount >= _pieces.Length)
                {
                    _closeBtn.enabled = false;
                    // doOutAction is attached as the end callback of this last snap animation, not
                    // called at once.
                    _group._overCallFunc = doOutAction;
                }

                break;
            }
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    protected override void onClose()
    {
        // Also stops the prompt when the layer closes before any piece has been placed.
        _prompt.stopPrompt();
    }


    /// <summary>
    /// 全部碎片归位动作
    /// </summary>
    private void doOutAction()
    {
        // _allFixedAction is optional. Without it, the layer closes itself directly.
        if (_allFixedAction)
        {
            _allFixedAction.runAction();
        }
        else
        {
            closeLayer();
        }
    }
}
