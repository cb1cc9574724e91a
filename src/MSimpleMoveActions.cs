/*
 * Two eased moves of world position with z set to 0: MSimpleMoveBy moves by an offset from the
 * start, and MSimpleMoveTo moves to a fixed point. Each captures the start in doBeforeRun.
 * doAction then accelerates uniformly for half of _duringTime and decelerates uniformly for the
 * rest, snapping to the target once time runs out.
 */
using UnityEngine;

public class MSimpleMoveBy : MIntervalAction {

	/// <summary>
	/// 目标距离
	/// </summary>
	[Header("目标距离")]
	public Vector2  _targetDis;

	/// <summary>
	/// 实际目标位置
	/// </summary>
	private Vector2 _targetPosition;
	/// <summary>
	/// 运动需要加速度
	/// </summary>
	private Vector2 _accSpeed;

	private Vector2 _originPosition;

	protected override void doBeforeRun(){
		_originPosition = new Vector2(_transform.position.x,_transform.position.y);
		//设定最终目标位置
		_targetPosition = _originPosition + _targetDis;
		// Example: an offset of (6,8) over 2 seconds has magnitude 10, so the acceleration is 10
		// along (0.6,0.8), and at t = 1 the object has covered 5, half the way.
		_accSpeed = (_targetPosition - _originPosition).magnitude*4/_duringTime/_duringTime*(_targetPosition - _originPosition).normalized;
	
	}

	protected override void doAction(){
		//前半段加速，后半段减速
		if (_timeSincePlay<=_duringTime/2) {
			Vector2  currentPosition = _accSpeed*_timeSincePlay*_timeSincePlay/2 + _originPosition;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}else if(_timeSincePlay>=_duringTime){
			_transform.position = new Vector3(_targetPosition.x,_targetPosition.y,0);
		}else{
			// Mirrors the first half backwards from the target, so the halves meet at the midpoint
			// and the speed reaches zero at the end.
			Vector2 currentPosition = _targetPosition - _accSpeed*(_duringTime-_timeSincePlay)*(_duringTime-_timeSincePlay)/2 ;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}

	}

}
public class MSimpleMoveTo : MIntervalAction {
	/// <summary>
	/// 目标位置
	/// </summary>
	[Header("目标位置")]
	public Vector2  _targetPosition;
	/// <summary>
	/// 运动需要加速度
	/// </summary>
	private Vector2 _accSpeed;

	private Vector2 _originPosition;

	protected override void doBeforeRun(){
        _originPosition = new Vector2(_transform.position.x, _transform.position.y);
        // The origin is read at run time, so the same action works from wherever the object
        // stands.
        _accSpeed = (_targetPosition - _originPosition).magnitude*4/_duringTime/_duringTime*(_targetPosition - _originPosition).normalized;
	}

	protected override void doAction(){
		//前半段加速，后半段减速
		if (_timeSincePlay<=_duringTime/2) {
			Vector2 currentPosition = _accSpeed*_timeSincePlay*_timeSincePlay/2 + _originPosition;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}else if(_timeSincePlay>=_duringTime){
			_transform.position = new Vector3(_targetPosition.x,_targetPosition.y,0);
		}else{
			Vector2 currentPosition = _targetPosition - _accSpeed*(_duringTime-_timeSincePlay)*(_duringTime-_timeSincePlay)/2 ;
			_transform.position = new Vector3(currentPosition.x,currentPosition.y,0);
		}
	}
}
