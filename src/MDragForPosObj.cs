/*
 * Base for single-target drags: each drag step tests whether the object's centre lies inside a
 * rectangle of _targetSize centred on _target, and on a hit calls OnfixedPoint, which subclasses
 * override.
 */
using UnityEngine;

public class MDragForPosObj : MDragObj
{
	[Header("目标")]
	public Transform _target;
	[Header("目标大小")]
	public Vector2 _targetSize;

	protected override Transform getTarget()
	{
		return _target;
	}

	protected override void onFingerDown(Vector2 pos)
	{
		if (_prompts.Length > 0)
		{
			_prompts[0].setPos(_promptPoss[0]);
			_prompts[0].playPrompt();
		}
	}

	protected override void onDragMoveed(Vector2 pos)
	{
		Vector2 dis = new Vector2(_target.position.x, _target.position.y) - new Vector2(transform.position.x, transform.position.y);

		if (Mathf.Abs(dis.x) <= (_targetSize.x / 2) && Mathf.Abs(dis.y) <= (_targetSize.y / 2))
		{
			OnfixedPoint(pos);
		}
	}

	/// <summary>
	/// Runs on every drag step that stays inside the target, so the callback can fire many times
	/// during one drag.
	/// </summary>
	protected virtual void OnfixedPoint(Vector2 pos)
	{
		if (_dragToPosCallfunc != null)
		{
			_dragToPosCallfunc(_toolId);
		}
		if (_prompts.Length > 0)
		{
			_prompts[0].stopPrompt();
		}
	}
}
