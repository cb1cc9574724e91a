/*
 * Handles a two-step drag repeated for several targets. The object is first dragged onto any
 * unfixed target, which selects it and switches to the second prompt and sprite. It is then
 * dragged onto one shared second target, which fixes the selected target. Between the steps,
 * _isFixedOne and _curIndex hold the selection, and lifting the finger in between runs that
 * target's resume action and drops the selection. Completing the second step sends the object back
 * through the base class, and once every target is fixed the drag-to-position callback fires.
 */
using UnityEngine;

public class MDragForPossPos : MDragObj
{
	[Header("目标")]
	public Transform[] _targets;
	[Header("目标大小")]
	public Vector2[] _targetSizes;
	[Header("到达目标的动作")]
	public MAction[] _targetActions;
    /// <summary>
    /// Indexed like _targets; run on finger up when a target was selected but the second target was
    /// not reached.
    /// </summary>
    public MAction[] _resumeActions;


    [Header("目标2")]
	public Transform _nextTarget;
	[Header("目标2大小")]
	public Vector2 _target2Size;
	/// <summary>
	/// Indexed by the selected target, so it needs one entry per target even though there is only
	/// one second target.
	/// </summary>
	[Header("到达目标的动作2")]
	public MAction[] _target2Actions;
	public Sprite _sprite2;
	public MPrompt _prompt2;
    
	public Vector2 _prompt2Pos;

    public AudioClip _soundUI2;
    public AudioClip _soundMusic2;
    /// <summary>
    /// Counts first-step selections; the two second-stage sounds play on every second selection,
    /// and the counter then restarts.
    /// </summary>
    int soundFlag;

    bool[] _isFixeds;
    int _fixedCount;
    int _curIndex;
    /// <summary>
    /// True between selecting a target and reaching _nextTarget; while true, onDragMoveed only
    /// tests the second target.
    /// </summary>
    bool _isFixedOne;
    public bool isPercentage = true;
    public override void init()
    {
        _isFixeds = new bool[_targets.Length];
        _fixedCount = 0;
    }

    protected override void onDragMoveed(Vector2 pos)
    {
        if (_fixedCount < _targets.Length)
        {
            if (!_isFixedOne)
            {
                for (int i = 0; i < _targets.Length; i++)
                {
                    if (!_isFixeds[i])
                    {
                        Vector2 dis = new Vector2(_targets[i].position.x, _targets[i].position.y) - new Vector2(transform.position.x, transform.position.y);

                        if (Mathf.Abs(dis.x) <= (_targetSizes[i].x / 2) && Mathf.Abs(dis.y) <= (_targetSizes[i].y / 2))
                        {
                            // Every unfixed target's prompt is stopped, the selected one included,
                            // so only _prompt2 shows during the second step.
                            for (int x = 0; x < _targets.Length; x++)
                            {
                                if (_prompts.Length > x && _prompts[x] != null)
                                {
                                    if (!_isFixeds[x])
                                    {
                                        _prompts[x].stopPrompt();
                                    }
                                }
                            }

                            _isFixedOne = true;
                            _curIndex = i;
                            // Target actions are optional, but when present the array is indexed
                            // by target, so it must cover every target.
                            if (_targetActions != null && _targetActions.Length > 0)
                            {
                                _targetActions[i].runAction();
                            }


                            if (_prompt2 != null)
                            {
                                _prompt2.setPos(_prompt2Pos);
                                _prompt2.playPrompt();
                            }
                            if (_sprite2 != null)
                            {
                                GetComponent<UnityEngine.UI.Image>().sprite = _sprite2;
                            }

                            // The first selection sets this to 1 and plays nothing; the second
                            // sets it to 2, plays both clips and resets it to 0.
                            soundFlag++;
                            if (soundFlag == 2)
                            {
                                if (_soundUI2)
                                {
                                    _audioUIPlayer.PlayOneShot(_soundUI2);
                                }
                                if (_soundMusic2)
                                {
                                    _audioUIPlayer.PlayOneShot(_soundMusic2);
                                }
                                soundFlag = 0;
                            }

                            // Only one target is selected per move.
                            break;
                        }
                    }
                }
            }
            else {
				 Vector2 dis = new Vector2(_nextTarget.position.x, _nextTarget.position.y) - new Vector2(transform.position.x, transform.position.y);

                        if (Mathf.Abs(dis.x) <= (_target2Size.x / 2) && Mathf.Abs(dis.y) <= (_target2Size.y / 2))
                        {
				// The action, flag and count all use _curIndex, the target chosen in the first
				// step.
				_target2Actions[_curIndex].runAction();
				_isFixeds[_curIndex] = true;
				_fixedCount++;
				_isFixedOne = false;

		// Called as soon as the second target is reached, ahead of the sprite restore and the
		// completion check.
		setDragDisable();
		goBackAndEnable();

				if (_prompt2 != null)
				{
					_prompt2.stopPrompt();
				}
				// The sprite is restored only when _sprite2 was used: to _dragSprite if it is set,
				// otherwise to _originSprite.
				if (_sprite2)
				{
					if (_dragSprite)
					{
						GetComponent<UnityEngine.UI.Image>().sprite = _dragSprite;
					}
					else
					{
						GetComponent<UnityEngine.UI.Image>().sprite = _originSprite;
					}
				}

				if (_fixedCount >= _targets.Length)
						{
							if (_dragToPosCallfunc != null)
							{
								_dragToPosCallfunc(_toolId);
							}
						}
				}
            }
        }
    }

	/// <summary>
	/// Lifting the finger mid-sequence undoes the first step: the sprite and prompts revert and the
	/// selected target's resume action runs, so the next press starts from the first step again.
	/// _resumeActions is read only in this case, so it needs an entry for each target that can be
	/// selected.
	/// </summary>
	protected override void onFingerUp(Vector2 pos)
	{
		if (_sprite2)
		{
			if (_dragSprite)
			{
				GetComponent<UnityEngine.UI.Image>().sprite = _dragSprite;
			}
			else
			{
				GetComponent<UnityEngine.UI.Image>().sprite = _originSprite;
			}
		}
		if (_prompt2 != null)
		{
			_prompt2.stopPrompt();
		}
		if (_isFixedOne)
		{
		    _resumeActions[_curIndex].runAction();
		    _isFixedOne = false;
		}

		for (int x = 0; x < _targets.Length; x++)
		{
			if (_prompts.Length > x && _prompts[x] != null)
			{
			    if (!_isFixeds[x])
			    {
				    _prompts[x].stopPrompt();
			    }
			}
		}

        // Clears the base class's _dragPersonSound; the base onFingerUp is not called here.
        _dragPersonSound = null;
    }

	/// <summary>
	/// Only prompts of unfixed targets are shown, each at its own position from _promptPoss.
	/// </summary>
	protected override void onFingerDown(Vector2 pos)
	{
		if (_prompts.Length > 0)
		{
		    for (int i = 0; i < _targets.Length; i++)
		    {
			    if (_prompts.Length > i && _prompts[i] != null)
			    {
				    if (!_isFixeds[i])
				    {
					    _prompts[i].setPos(_promptPoss[i]);
					    _prompts[i].playPrompt();
				    }
			    }
		    }
		}
	}
}
