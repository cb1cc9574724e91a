/*
 * Moves the target along the parabola y = ax² + bx + c through its start, _midPos and _targetPos.
 * x eases in over the first half of _duringTime and out over the second, so it is halfway across
 * at the midpoint time; z is set to 0.
 */
using UnityEngine;

public class MParaBolaAction : MIntervalAction
{
	public Vector2 _targetPos;
	public Vector2 _midPos;

	Vector2 _originPos;

	float a, b, c;
	float _accSpeedX;

	protected override void doBeforeRun ()
	{
		_originPos = new Vector2 (_transform.position.x, _transform.position.y);
		//算出一元二次方程式的三个参数
		a = (_originPos.y - _midPos.y) / (_originPos.x - _midPos.x) / (_originPos.x - _targetPos.x) - (_midPos.y - _targetPos.y) / (_midPos.x - _targetPos.x) / (_originPos.x - _targetPos.x);
		b = (a * (_originPos.x * _originPos.x - _midPos.x * _midPos.x) - _originPos.y + _midPos.y) / (_midPos.x - _originPos.x);
		c = _originPos.y - a * _originPos.x * _originPos.x - b * _originPos.x;
		_accSpeedX = (_targetPos.x - _originPos.x) * 4 / _duringTime / _duringTime;
	}

	protected override void doAction ()
	{
		if (_timeSincePlay <= _duringTime / 2.0F) {
			float x = _accSpeedX * _timeSincePlay * _timeSincePlay / 2 + _originPos.x;
			_transform.position = new Vector3 (x, a * x * x + b * x + c, 0);
		} else if (_timeSincePlay >= _duringTime) {
			_transform.position = new Vector3 (_targetPos.x, _targetPos.y, 0);
		} else {
			float x = _targetPos.x - _accSpeedX * (_duringTime - _timeSincePlay) * (_duringTime - _timeSincePlay) / 2;
			_transform.position = new Vector3 (x, a * x * x + b * x + c, 0);
		}
	}
}
