/*
 * A puzzle in which pieces scatter and the player drags each one back to its slot. When opening
 * ends, showBroke moves every piece to its origin position, scale and rotation over _brokenTime.
 * The last piece's animation then calls brokeCallFunc, which resets the pieces, makes them
 * draggable and zeroes the count. Each piece is given doCollectAction as its _dragToPosCallfunc,
 * along with its index. That method locks the piece, plays a grow-and-spin, then flies it to its
 * target pose. Once every piece is collected, the board callback runs and setSuccessed is called.
 * _pieceOriginPoss, _pieceTargetPoss and _pieces are matched by index.
 */
using UnityEngine;

public class MCollectBoard : MBoard {
    [Header("目标原始位置")]
    public Transform[] _pieceOriginPoss;
    [Header("目标收集位置")]
    public Transform[] _pieceTargetPoss;
    [Header("碎片")]
    public MDragForPosObj[] _pieces;
    [Header("有效区域")]
    public Vector2 _collectedDis;
    [Header("抓取时位置偏移")]
    public Vector2 _dragPosOffset;
    [Header("抓取时缩放")]
    public Vector2 _dragScale = Vector2.one;
    [Header("碎裂时间")]
    public float _brokenTime = 2f;
    [Header("归并时间")]
    public float _collectTime = 2f;
    [Header("归并时发生的动作（可选）")]
    public MAction[] _collectActions;
    [Header("提示线")]
    public Transform _promptLine;

    public ParticleSystem _pieceFixedParticle;
    public int _piexFixedRotation = 360;

    public AudioClip _openedSound;
    public AudioClip _brokenSound;
    public AudioClip _pieceFixedSound;
    public AudioClip _allFixedSound;

    private int _collectedCount = 0;
    private MAction _promptLineStart;
    private MAction _promptLineEnd;

    public override void initOnCreate()
    {
        // Each prompt-line action is added only once and only when a prompt line exists, so a
        // repeated initOnCreate adds no extra components. The start action scales the line to full
        // size and the end action scales it to zero.
        if (_promptLineStart == null && _promptLine != null)
        {
            MScaleInstantAction action = _promptLine.gameObject.AddComponent<MScaleInstantAction>();
            action._transform = _promptLine.transform;
            action._targetScale = Vector2.one;
            _promptLineStart = action;
        }
        if (_promptLineEnd == null && _promptLine != null)
        {
            MScaleInstantAction action = _promptLine.gameObject.AddComponent<MScaleInstantAction>();
            action._transform = _promptLine.transform;
            action._targetScale = Vector2.zero;
            _promptLineEnd = action;
        }

        for (int i = 0; i < _pieces.Length; i++)
        {
            _pieces[i].setDragDisable();
            _pieces[i]._isBackToOriginPos = true;
            _pieces[i]._dragScale = _dragScale;
            _pieces[i]._dragPosOffset = _dragPosOffset;
            // While dragged, a piece takes the z rotation of its origin slot.
            _pieces[i]._dragRotation = _pieceOriginPoss[i].transform.rotation.eulerAngles.z;
            _pieces[i]._target = _pieceTargetPoss[i];
            _pieces[i]._targetSize = _collectedDis;
            _pieces[i]._dragToPosCallfunc = doCollectAction;
            // The index stored here is what doCollectAction receives to find the matching target
            // slot.
            _pieces[i]._toolId = i;

            if (_promptLine != null)
            {
                // The prompt line is shown when a drag starts and hidden when the piece is
                // released.
                _pieces[i]._dragAction = _promptLineStart;
                _pieces[i]._releaseAction = _promptLineEnd;
            }
        }

        _openAction._nextAction = null;
        _openAction._overCallFunc = () =>
        {
            showBroke();
            if (_audioUIPlayer)
            {
                _audioUIPlayer.PlayOneShot(_openedSound);
            }
        };
    }

    // 演示碎裂动画
    public void showBroke()
    {
        // The global prompt is stopped before the pieces start moving.
        Camera.main.GetComponent<MSenceManager>()._globalPrompt.stopPrompt();
        for(int i = 0; i < _pieces.Length; i++)
        {
            MGroupAction action = _pieces[i].gameObject.AddComponent<MGroupAction>();
            action.setAutoDestory(true);

            // Only the last piece gets the callback. All pieces start together with the same
            // _brokenTime, so they finish at about the same moment.
            if (i == _pieces.Length - 1)
            {
                action._overCallFunc = brokeCallFunc;
            }
 
            action._ak_kind = new MGroupAction.ActionKind[] { MGroupAction.ActionKind.AK_posToSimple, MGroupAction.ActionKind.AK_scaleSimple, 
                MGroupAction.ActionKind.AK_rotateSimple};
            action._ak_transform = new Transform[] { _pieces[i].transform, _pieces[i].transform, _pieces[i].transform };
            action._ak_runTimeDelay = new float[] { 0f, 0f, 0f };
            // The fourth value is the origin slot's z angle, which the rotation ends at.
            action._ak_fPara = new float[] {_brokenTime, _brokenTime, _brokenTime, _pieceOriginPoss[i].rotation.eulerAngles.z };
            action._ak_vec2Para = new Vector2[] {new Vector2(_pieceOriginPoss[i].position.x, _pieceOriginPoss[i].position.y), new Vector2(_pieceOriginPoss[i].localScale.x, _pieceOriginPoss[i].localScale.y)};

            action.runAction();
        }
        // With no pieces no animation runs and nothing would call brokeCallFunc, so the close
        // button and _btns are enabled directly.
        if(_pieces.Length == 0)
        {
            _closeBtn.enabled = true;
            for (int i = 0; i < _btns.Length; i++)
            {
                _btns[i].enabled = true;
            }
        }
        else
        {
            _audioPlayer.PlayOneShot(_brokenSound);
        }
    }

    public void brokeCallFunc()
    {
        setBoraderEnable();

        for(int i = 0; i < _pieces.Length; i++)
        {
            _pieces[i].reset();
            _pieces[i].setDragEnable();
        }

        _collectedCount = 0;
    }

    public void doCollectAction(int index)
    {
        // Collect actions follow the order of collection, not the piece index. The first piece
        // placed runs _collectActions[0], whichever piece it is, and pieces beyond the array's
        // length run nothing.
        if (_collectActions != null && _collectActions.Length > _collectedCount)
        {
            _collectActions[_collectedCount].runAction();
        }

        _pieces[index].setDragDisable();
        _pieces[index].setIsWraped(false);
        _audioPlayer.PlayOneShot(_pieceFixedSound);

        // The first group scales the piece to 1.5 times its current size and, after a one-second
        // delay, spins it to the target angle plus _piexFixedRotation. With the default 360, the
        // second value is 0.1 + 1 * 0.5 = 0.6.
        MGroupAction action = _pieces[index].gameObject.AddComponent<MGroupAction>();
        action.setAutoDestory(true);
        action._ak_kind = new MGroupAction.ActionKind[] { MGroupAction.ActionKind.AK_scaleSimple, MGroupAction.ActionKind.AK_rotateSimple };
        action._ak_transform = new Transform[] { _pieces[index].transform, _pieces[index].transform };
        action._ak_runTimeDelay = new float[] { 0f, 1f };
        action._ak_fPara = new float[] { 0.8f, 0.1f + _piexFixedRotation / 360 * 0.5f, _pieceTargetPoss[index].rotation.eulerAngles.z + _piexFixedRotation};
        action._ak_vec2Para = new Vector2[] {new Vector2(_pieces[index].transform.localScale.x, _pieces[index].transform.localScale.y) * 1.5f };
        action._overCallFunc = () =>
        {
            // The particle burst is placed wherever the piece is when the first group ends.
            _pieceFixedParticle.transform.position = _pieces[index].transform.position;
            _pieceFixedParticle.Play();
        };
        // The second group moves, scales and rotates the piece onto its target slot over
        // _collectTime. It then calls resetParent.
        MGroupAction action2 = _pieces[index].gameObject.AddComponent<MGroupAction>();
        action2.setAutoDestory(true);
        action2._ak_kind = new MGroupAction.ActionKind[] { MGroupAction.ActionKind.AK_posToSimple, MGroupAction.ActionKind.AK_scaleSimple, MGroupAction.ActionKind.AK_rotateSimple};
        action2._ak_transform = new Transform[] { _pieces[index].transform, _pieces[index].transform, _pieces[index].transform };
        action2._ak_runTimeDelay = new float[] { 0f, 0f, 0f };
        action2._ak_fPara = new float[] {_collectTime, _collectTime, _collectTime, _pieceTargetPoss[index].rotation.eulerAngles.z };
        action2._ak_vec2Para = new Vector2[] {new Vector2(_pieceTargetPoss[index].position.x, _pieceTargetPoss[index].position.y), new Vector2(_pieceTargetPoss[index].localScale.x, _pieceTargetPoss[index].localScale.y)};
        // The count rises before the completion check below, while the animations have not run
        // yet. So success is reported as soon as the last piece is accepted, before it reaches its
        // slot.
        _collectedCount++;
        action._nextAction = action2;
        action2._overCallFunc = _pieces[index].resetParent;

        if (_promptLine != null)
        {
            // The prompt line is hidden once a piece is placed.
            _promptLineEnd.runAction();
        }

        if (_collectedCount == _pieces.Length)
        {
            if (_boardCallfunc != null)
            {
                _boardCallfunc(_boardId);
            }
            if (_allFixedSound)
            {
                _audioPlayer.PlayOneShot(_allFixedSound);
            }
            setSuccessed();
        }

        // The group starts last, after its chain and callbacks are set.
        action.runAction();
    }
}
