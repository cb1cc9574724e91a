/*
 * Two spring moves of world position with z set to 0. The object first travels to a spring point,
 * slowing as it arrives, then moves at constant speed from there to the target. MSpringMoveBy
 * takes both points as offsets from the start, and MSpringMoveTo takes them as fixed points.
 * doBeforeRun splits _duringTime between the two legs, and doAction picks the leg from
 * _timeSincePlay.
 */
using UnityEngine;

public class MSpringMoveBy : MIntervalAction {

	/// <summary>
	/// 目标距离
	/// </summary>
	[Header("目标距离")]
	public Vector2  _targetDis;
	/// <summary>
	/// 弹簧距离
	/// </summary>
	[Header("弹簧距离")]
	public Vector2 _springDis;

	/// <summary>
	/// 到达弹簧位置所用时间
	/// </summary>
	private float _t1;
	/// <summary>
	/// 到达目标位置所用时间
	/// </summary>
	private float _t2;

	private Vector2 _originPosition;

	/// <summary>
	/// 目标位置
	/// </summary>
	private Vector2 _targetPosition;
	/// <summary>
	/// 弹簧位置
	/// </summary>
	private Vector2 _springPosition;
	protected override void doBeforeRun(){
		// Both offsets are resolved against the position at run start.
		_targetPosition = new Vector2(_transform.position.x,_transform.position.y) + _targetDis;
		_springPosition = new Vector2(_transform.position.x,_transform.position.y) + _springDis;
		_originPosition = new Vector2(_transform.position.x,_transform.position.y);
		
		// The leg times relate through the fourth root of the distance ratio. Example: a spring
		// leg of 4 and a return leg of 0.25 give t = 2, so over 1.5 seconds the return takes 0.5
		// and the spring leg takes 1.
		float t1 = Mathf.Sqrt((_springPosition - _originPosition).magnitude);
		float t2 = Mathf.Sqrt((_targetPosition - _springPosition).magnitude);
		float t = Mathf.Abs(Mathf.Sqrt(t1 / t2));
		_t2 = _duringTime/(t+1);
		_t1 = _duringTime - _t2;
	}

	protected override void doAction(){
		if (_timeSincePlay<=_t1){
			// Quadratic in the time left, so the object starts at the origin and reaches the
			// spring point with zero speed at _t1. Example: at half of _t1, three quarters of the
			// way is covered.
			Vector2 currentPosition = (_originPosition - _springPosition)*((_t1-_timeSincePlay)*(_t1-_timeSincePlay)/_t1/_t1) + _springPosition;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}else if(_timeSincePlay >= _duringTime){
			_transform.position = new Vector3(_targetPosition.x,_targetPosition.y,0);
		}else{
			// The root of the squared fraction is the fraction itself, so this leg runs linearly
			// from the spring point to the target.
			Vector2 currentPosition = (_targetPosition - _springPosition) * Mathf.Sqrt((_timeSincePlay-_t1)*(_timeSincePlay-_t1)/_t2/_t2) + _springPosition;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}
	}

}

public class MSpringMoveTo : MIntervalAction {
	/// <summary>
	/// 目标位置
	/// </summary>
	[Header("目标位置")]
	public Vector2  _targetPosition;
	/// <summary>
	/// 弹簧位置
	/// </summary>
	[Header("弹簧位置")]
	public Vector2 _springPosition;
	/// <summary>
	/// 到达弹簧位置所用时间
	/// </summary>
	private float _t1;
	/// <summary>
	/// 到达目标位置所用时间
	/// </summary>
	private float _t2;

	private Vector2 _originPosition;

	protected override void doBeforeRun(){
        _originPosition = new Vector2(_transform.position.x, _transform.position.y);

        // Splits the time between the legs exactly as MSpringMoveBy does, using the points
        // directly.
        float t1 = Mathf.Sqrt((_springPosition - _originPosition).magnitude);
        float t2 = Mathf.Sqrt((_targetPosition - _springPosition).magnitude);
        float t = Mathf.Abs(Mathf.Sqrt(t1 / t2));
        _t2 = _duringTime / (t + 1);
        _t1 = _duringTime - _t2;
	}

	protected override void doAction(){
		if (_timeSincePlay<=_t1) {
			Vector2 currentPosition = (_originPosition - _springPosition)*((_t1-_timeSincePlay)*(_t1-_timeSincePlay)/_t1/_t1) + _springPosition;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}else if(_timeSincePlay >= _duringTime) {
			_transform.position = new Vector3(_targetPosition.x,_targetPosition.y,0);
		}else{
			Vector2 currentPosition = (_targetPosition - _springPosition) * Mathf.Sqrt((_timeSincePlay-_t1)*(_timeSincePlay-_t1)/_t2/_t2) + _springPosition;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}
	}
}
