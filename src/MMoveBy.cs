using UnityEngine;

/// <summary>
/// 从当前位置移动一段距离
/// </summary>
public class MMoveBy : MIntervalAction
{
	[Header ("目标距离")]
	public Vector2 _targetDis;
	Vector2 _speed;//速度
	Vector2 _targetPos;//目标位置

	/// <summary>
	/// Target is computed from the position of _transform, the object that is moved.
	/// </summary>
	protected override void doBeforeRun ()
	{
		_speed = _targetDis / _duringTime;
		_targetPos = _targetDis + new Vector2 (_transform.position.x, _transform.position.y);
	}

	protected override void doAction ()
	{
		if (_timeSincePlay >= _duringTime) {//时间到了设置为目标位置
			_transform.position = new Vector3 (_targetPos.x, _targetPos.y, 0);
		} else {//不到时间匀速运动
			// Moves by a per-frame step, so an overshoot on the final frame is corrected by
			// snapping to the target.
			Vector2 offset = _speed * Time.deltaTime;
			_transform.position += new Vector3 (offset.x, offset.y, 0);
		}			
	}
}
