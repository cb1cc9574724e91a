/*
 * Handles a drag with several targets. Each target is marked fixed when the object's centre enters
 * its rectangle, either on the first entry or, when _count is set, after a per-target number of
 * entries. Each fix runs that target's action through OnfixedPoint, which finishes the whole set
 * once the fixed share reaches _percent (if isPercentage) or all targets, then fires the
 * drag-to-position callback. init must run first because it allocates the flags and counters.
 * resetProgress, resetIndex and setIsFixed let outside code rewind or force progress while keeping
 * _fixedCount in step with the flags.
 */
using UnityEngine;

public class MDragForPossObj : MDragObj
{
	[Header("目标")]
	public Transform[] _targets;
	[Header("目标大小")]
	public Vector2[] _targetSizes;
	[Header("到达目标的动作")]
	public MAction[] _targetActions;
    	public AudioClip _fixsound;
    /// <summary>
    /// Entries required per target, matched by index with _targets. When set it must be at least as
    /// long as _targets, because getTarget and onDragMoveed index it by target.
    /// </summary>
    public int[] _count;
    /// <summary>
    /// Entries counted so far per target; allocated only when _count has entries.
    /// </summary>
    int[] _touchCount;
    public int _soundUnit = 3;

    public bool[] getIsFixeds()
    {
        return _isFixeds;
    }

	/// <summary>
	/// True marks every target fixed and false clears all of them, setting _fixedCount to match;
	/// the touch counters are left unchanged.
	/// </summary>
	public void resetProgress(bool flag)
	{
		if (flag)
		{
			_fixedCount = _targets.Length;
			for (int i = 0; i < _targets.Length; i++)
			{
				_isFixeds[i] = true;
			}
		}
		else {
			_fixedCount = 0;
			for (int i = 0; i < _targets.Length; i++)
			{
				_isFixeds[i] = false;
			}
		}
	}

    public void resetIndex()
    {
	for(int i=0;i<_isFixeds.Length;i++)
	{
		_isFixeds[i] = false;
	}
	_fixedCount = 0;
    }

    public int getCurFixedCount()
    {
        return _fixedCount;
    }

	bool[] _isFixeds;
	int _fixedCount;
	public override void init()
	{
		_isFixeds = new bool[_targets.Length];
		_fixedCount = 0;
        if (_count != null && _count.Length > 0)
        {
            _touchCount = new int[_count.Length];
        }
    }

	/// <summary>
	/// _fixedCount changes only when the flag actually flips, so repeated calls with the same value
	/// keep it consistent; no action runs and completion is not checked.
	/// </summary>
	public void setIsFixed(int index, bool flag)
	{
		if (!flag)
		{
			if (_isFixeds[index] == true)
			{
				_fixedCount--;
			}
		}
		else {
			if (_isFixeds[index] == false)
			{
				_fixedCount++;
			}
		}
		_isFixeds[index] = flag;
	}

	public bool isAllFixed()
	{
		if (_fixedCount == _targets.Length)
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// When set, each entry lowers the target's SpriteRenderer alpha using _count and _touchCount,
    /// so this needs _count to be set.
    /// </summary>
    public bool _isFadeTarget;
    public bool isPercentage = true;
    public float _percent = 0.7f;
	/// <summary>
	/// With _count set, returns the first target not yet entered enough times; otherwise the first
	/// unfixed target; null when none remain.
	/// </summary>
	protected override Transform getTarget()
    {
        if (_count != null && _count.Length > 0)
        {
            for (int i = 0; i < _targets.Length; i++)
            {
                if (_touchCount[i] < _count[i])
                {
                    return _targets[i];
                }
            }
        }
        else {
            for (int i = 0; i < _targets.Length; i++)
            {
                if (!_isFixeds[i])
                {
                    return _targets[i];
                }
            }
        }

        return null;
    }

	protected override void onFingerDown(Vector2 pos)
	{
		// A single prompt serves all targets at _promptPoss[0]. Otherwise each unfixed target with
		// a prompt gets its own, placed at its own position.
		if (_prompts.Length == 1)
		{
			if (_fixedCount < _targets.Length)
			{
				_prompts[0].setPos(_promptPoss[0]);
				_prompts[0].playPrompt();
			}
		}
		else {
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

	protected override void onDragMoveed(Vector2 pos)
	{
        if (_fixedCount < _targets.Length)
        {
            // Only the first matching unfixed target in array order is handled per move, because
            // of the return below.
            for (int i = 0; i < _targets.Length; i++)
            {
                if (!_isFixeds[i])
                {
                    Vector2 dis = new Vector2(_targets[i].position.x, _targets[i].position.y) - new Vector2(transform.position.x, transform.position.y);

                    if (Mathf.Abs(dis.x) <= (_targetSizes[i].x / 2) && Mathf.Abs(dis.y) <= (_targetSizes[i].y / 2))
                    {
                        if(_isFadeTarget){
                            // Alpha is computed before the increment: with _count 4 it goes 0.75,
                            // 0.5, 0.25 and then 0 on the fourth entry.
                            _targets[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, (float)(_count[i] - _touchCount[i] -1) / (float)_count[i]);
                        }
				
				// Every drag step inside the rectangle counts, so the count keeps rising while the
				// finger moves within it.
				if(_count != null && _count.Length > 0)
				{
				   _touchCount[i]++;
				    if(_touchCount[i] % _soundUnit == 0)
				    {
					    if (_fixsound!=null)
					    {
						    _audioPlayer.PlayOneShot(_fixsound);
					    }
				    }
				    if (_touchCount[i] >= _count[i]){
					_isFixeds[i] = true;
					_fixedCount++;
					OnfixedPoint(i);
					if (_prompts.Length == 1)
					{
						_prompts[0].stopPrompt();
					}
					else if (_prompts.Length > i && _prompts[i] != null){
						if (_isFixeds[i])
						{
							_prompts[i].stopPrompt();
						}
					}
				    }
				}
				else {
				    // This uses _fixedCount before its increment, so with _soundUnit 3 the sound
				    // plays on the 1st, 4th and 7th fix.
				    if (_fixedCount%_soundUnit == 0)
				    { 
					                        if (_fixsound!=null)
					                        {
						                        _audioPlayer.PlayOneShot(_fixsound);
					                        }
				    }
					_isFixeds[i] = true;
					_fixedCount++;
					OnfixedPoint(i);
					if (_prompts.Length == 1)
					{
						_prompts[0].stopPrompt();
					}
					else if (_prompts.Length > i && _prompts[i] != null){
						if (_isFixeds[i])
						{
							_prompts[i].stopPrompt();
						}
					}
				
				}

				

                        return;
                    }
                }
            }
        }
	}

	/// <summary>
	/// Both the early finish and the normal one run the actions of any targets still unfixed and
	/// set _fixedCount to the total, after which onDragMoveed stops matching.
	/// </summary>
	protected virtual void OnfixedPoint(int targetIndex)
	{
        _targetActions[targetIndex].runAction();
        // With 10 targets and _percent 0.7 the set finishes on the 7th fix; with isPercentage
        // false all 10 are needed.
        if ((isPercentage && _fixedCount >= _targets.Length * _percent) || _fixedCount >= _targets.Length)
        {
            for (int i = 0; i < _targets.Length; i++)
            {
                if (!_isFixeds[i])
                {
                    _isFixeds[i] = true;
                    _targetActions[i].runAction();
                }
            }
            _fixedCount = _targets.Length;
            if (_dragToPosCallfunc != null)
            {
                _dragToPosCallfunc(_toolId);
            }
        }
	}
}
