/*
 * Moves the target in a jump to _targetPosition through the height of _highPosition. x moves
 * linearly over _duringTime, while y eases into the peak height by _t1 and then reaches the target
 * height by the end, with z set to 0.
 */
using UnityEngine;

public class MJumpToAction : MIntervalAction
{
	[Header ("目标位置")]
	public Vector2 _targetPosition;//目标位置
	[Header ("最高位置")]
	public Vector2 _highPosition;// 最大位置 

	float _t1;
	float _t2;

	Vector2 _originPosition;

	protected override void doBeforeRun ()
	{
		_originPosition = new Vector2 (_transform.position.x, _transform.position.y);

		float topDistance = Mathf.Abs (_highPosition.y - _originPosition.y);
		// A target at the peak height makes this zero, so vt becomes infinite, _t2 zero and the
		// rise takes the whole duration.
		float downDistance = Mathf.Abs (_targetPosition.y - _highPosition.y);
		float vt = Mathf.Abs (Mathf.Sqrt (topDistance / downDistance));  
		// The phase times follow the square root of the rise over the fall: a rise of 4 and a fall
		// of 1 over 3 s give 2 s up and 1 s down.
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
			float y = (_targetPosition.y - _highPosition.y) * Mathf.Sqrt ((_timeSincePlay - _t1) * (_timeSincePlay - _t1) / (_t2 * _t2)) + _highPosition.y;
			float x = (_targetPosition.x - _originPosition.x) * _timeSincePlay / _duringTime + _originPosition.x;
			_transform.position = new Vector3 (x, y, 0);
		}
	}
}
