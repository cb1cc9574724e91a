/*
 * Moves the target in a jump whose end and peak are given as offsets from where it starts, then
 * follows the same path as the absolute jump. x changes linearly over _duringTime, while y eases
 * into the peak height and then moves to the target height, with z set to 0.
 */
using UnityEngine;

public class MJumpByAction : MIntervalAction
{
	[Header ("目标距离")]
	public Vector2 _targetDis;//目标位置
	[Header ("最高距离")]
	public Vector2 _highDis;// 最大位置 

	Vector2 _targetPosition;
	Vector2 _highPosition;// 最大位置 

	float _t1;
	float _t2;

	Vector2 _originPosition;

	protected override void doBeforeRun ()
	{
		_originPosition = new Vector2 (_transform.position.x, _transform.position.y);
		_targetPosition = _originPosition + _targetDis;
		_highPosition = _originPosition + _highDis;

		float topDistance = Mathf.Abs (_highPosition.y - _originPosition.y);
		float downDistance = Mathf.Abs (_targetPosition.y - _highPosition.y);
		// Example: start y 0, peak y 4 and target y 3 over 3 s give vt 2, so 2 s going up and 1 s
		// coming down.
		float vt = Mathf.Abs (Mathf.Sqrt (topDistance / downDistance));  
		_t2 = _duringTime / (vt + 1);  //平分
		_t1 = _duringTime - _t2;
	}

	protected override void doAction ()
	{
		if (_timeSincePlay <= _t1) {
			float y = (_originPosition.y - _highPosition.y) * ((_t1 - _timeSincePlay) * (_t1 - _timeSincePlay) / (_t1 * _t1)) + _highPosition.y;
			float x = (_targetPosition.x - _originPosition.x) * _timeSincePlay / _duringTime + _originPosition.x;
			_transform.position = new Vector3 (x, y, 0);
		} else if (_timeSincePlay >= _duringTime) {
			_transform.position = new Vector3 (_targetPosition.x, _targetPosition.y, 0);
		} else {
			// The square root of the square is the elapsed fraction of _t2, so y moves linearly in
			// this phase.
			float y = (_targetPosition.y - _highPosition.y) * Mathf.Sqrt ((_timeSincePlay - _t1) * (_timeSincePlay - _t1) / (_t2 * _t2)) + _highPosition.y;
			float x = (_targetPosition.x - _originPosition.x) * _timeSincePlay / _duringTime + _originPosition.x;
			_transform.position = new Vector3 (x, y, 0);
		}
	}
}
