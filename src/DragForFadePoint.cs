/*
 * Fades targets under a dragged object, one step per move event, and reports when all are done.
 * Each move event checks the unfixed targets in order and fades the first one whose box contains
 * the object. Once a target has been hit `_needCount` times it counts as fixed. When every target
 * is fixed, `OnfixedPoint` calls the drag callback with `_toolId`. `init` must run before
 * dragging, because it sizes the per-target counters.
 */
using UnityEngine;

public class DragForFadePoint : MDragObj
{
	[Header("目标")]
	public Transform[] _targets;
	[Header("目标大小")]
	public Vector2[] _targetSizes;
	public AudioClip _fadeSound;

    private int[] _targetCounts;
    private bool[] _isFixeds;
    private int _fixedCount;

    public int _needCount = 1;
    
    public override void init()
    {
        _targetCounts = new int[_targets.Length];
        _isFixeds = new bool[_targets.Length];
        _fixedCount = 0;
    }

    protected override void onFingerDown(Vector2 pos)
    {
        for (int i = 0; i < _targets.Length; ++i)
        {
			if (_prompts.Length > i && _prompts[i] != null && !_isFixeds[i])
			{
				_prompts[i].setPos(_promptPoss[i]);
				_prompts[i].playPrompt();
			}
        }
    }

    protected override void onDragMoveed(Vector2 pos)
    {
		if (_fixedCount < _targets.Length)
		{
			for (int i = 0; i < _targets.Length; ++i)
			{
				if (!_isFixeds[i])
				{
					Vector2 dis = new Vector2(_targets[i].position.x, _targets[i].position.y) - new Vector2(transform.position.x, transform.position.y);

					// The box is centred on the target, so half of each size is used as the
					// allowed offset on that axis.
					if (Mathf.Abs(dis.x) <= _targetSizes[i].x / 2 && Mathf.Abs(dis.y) <= _targetSizes[i].y / 2)
					{
						_targetCounts[i]++;

						var action2 = _targets[i].GetComponent<MAlphaSimpleAction>();
						if (action2 != null) action2.stopAction();
						action2 = _targets[i].gameObject.AddComponent<MAlphaSimpleAction>();
						action2._duringTime = 1;
						action2._transform = _targets[i];
						action2.setAutoDestory(true);
						// The cast makes this a float division, and the trailing `/ 1` changes
						// nothing; with `_needCount` 4, hits 1 to 4 give alpha 0.75, 0.5, 0.25 and
						// 0.
						action2._alphaTarget = (float)(_needCount - _targetCounts[i]) / 1 / _needCount;
						action2.runAction();

						// The sound plays only on every fifth hit of a target, so with
						// `_needCount` 12 it plays at hits 5 and 10.
						if (_fadeSound && _targetCounts[i] % 5 == 0) _audioPlayer.PlayOneShot(_fadeSound);

						if (_targetCounts[i] == _needCount)
						{
							_isFixeds[i] = true;
							_fixedCount++;

							OnfixedPoint(i);
						}

						if (_prompts.Length > i && _prompts[i] != null) _prompts[i].stopPrompt();
						// Returning here means a single move event counts toward one target at
						// most, even when target boxes overlap.
						return;
					}
				}
			}
		}
    }

	protected virtual void OnfixedPoint(int targetIndex)
	{
		if (_fixedCount == _targets.Length && _dragToPosCallfunc != null) _dragToPosCallfunc(_toolId);
	}
}
