/*
 * Tracks which of several positions have been completed and shows a tick mask for each completed
 * one. initOnCreate sizes the completion flags to _masks and hooks the inherited open and close
 * actions. When opening ends, showRightLogo reveals the ticks. When closing ends, doOnclosed
 * shrinks every mask back to zero. showSuccess marks a position done, spins the open button and
 * plays the success sound, and getAllSuccessed and getAllExcept read the same flags. initOnCreate
 * has to run first, because the other methods index _isFixeds.
 */
using UnityEngine;
using DG.Tweening;


public class MBookBoard : MBoard {
    [Header("勾遮罩")]
    public Transform[] _masks;
    [Header("勾")]
    public Transform[] _rightLogos;
    public AudioClip _singleSound;
    public AudioClip _successSound;

    /// <summary>
    /// One flag per entry of _masks. Only showSuccess sets a flag, and nothing in this class clears
    /// one.
    /// </summary>
    private bool[] _isFixeds;

    public override void initOnCreate()
    {
        _isFixeds = new bool[_masks.Length];

        // Clearing the chained action makes the open sequence end in showRightLogo.
        _openAction._nextAction = null;
        _openAction._overCallFunc = showRightLogo;

        _closeAction._overCallFunc = doOnclosed;
    }

    // 是否所有位置已经通过
    public bool getAllSuccessed()
    {
        for(int i = 0; i < _isFixeds.Length; i++)
        {
            if (!_isFixeds[i])
                return false;
        }

        return true;
    }

	/// <summary>
	/// True when every position other than index is done, whatever the state of index itself. With
	/// flags {true, false, true}, getAllExcept(1) is true and getAllExcept(0) is false.
	/// </summary>
	public bool getAllExcept(int index)
	{
		for(int i = 0; i < _isFixeds.Length; i++)
		{
			if (i != index && !_isFixeds [i])
				return false;
		}

		return true;
	}

   
    /// <summary>
    /// Builds a chain of 0.2-second scale actions, one per completed position, in array order. The
    /// first runs at once and each later one becomes the _nextAction of the one before, so the
    /// ticks appear one after another, each playing _singleSound as it starts.
    /// </summary>
    public void showRightLogo()
    {
        MAction curAction = null;
        for (int i = 0; i < _masks.Length; i++)
        {
            if (_isFixeds[i])
            {
                MScaleSimpleAction action = _masks[i].gameObject.AddComponent<MScaleSimpleAction>();
                action._duringTime = 0.2f;
                action._targetScale = Vector2.one;
                action._transform = _masks[i];
                action.setAutoDestory(true);
                action._startCallFunc = () =>
                {
                    _audioUIPlayer.PlayOneShot(_singleSound);
                };

                if (curAction != null)
                {
                    curAction._nextAction = action;
                }
                else
                {
                    action.runAction();
                }
                curAction = action;
            }
        }

        // setBoraderEnable runs after the last tick, or straight away if no position is completed.
        if (curAction != null)
        {
            curAction._overCallFunc = setBoraderEnable;
        }
        else
        {
            setBoraderEnable();
        }
    }

    public void doOnclosed()
    {
        // The border is restored only while some position is still open, so a fully completed
        // board keeps it disabled.
        if (!getAllSuccessed())
            setBoraderEnable();

        // 隐藏勾
        for(int i = 0; i < _masks.Length; i++)
        {
            _masks[i].localScale = new Vector3(0, 0, 1);
        }
    }

    // 当前点击的位置是否完成目标
    public bool showSuccess(int index)
    {
        // A position that is already done returns false with no animation or sound.
        if (!_isFixeds[index])
        {
            _isFixeds[index] = true;
            setBoraderDisable();

            MGroupAction action = _openBtn.gameObject.AddComponent<MGroupAction>();
            action.setAutoDestory(true);
			// When this tap completes the last position, the spin gets no end callback, so
			// setBoraderEnable is not called again and enabled is left as it is.
			if (!getAllSuccessed()) {
				action._overCallFunc = () => {
					setBoraderEnable ();
					// The board's enabled state is copied from the scene manager's home button.
					enabled = Camera.main.GetComponent<MSenceManager> ()._homeBtn.enabled;
				};
			}
            action._ak_kind = new MGroupAction.ActionKind[] { MGroupAction.ActionKind.AK_rotateSimple };
            action._ak_transform = new Transform[] { _openBtn.transform };
            action._ak_runTimeDelay = new float[] { 0f };
            action._ak_fPara = new float[] { 0.5f, 360f, 0f, 0f };

            _audioPlayer.PlayOneShot(_successSound);

            action.runAction();

            return true;
        }

        return false;
    }
}
