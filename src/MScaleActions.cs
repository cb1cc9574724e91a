/*
 * Three actions on localScale. One sets it instantly. One eases from the current scale to the
 * target with constant acceleration and then equal deceleration. One overshoots to a spring scale
 * and then settles on the target. Only x and y are given; the interval actions set z to the larger
 * of the two, while the instant action sets z to 1.
 */
using UnityEngine;

public class MScaleInstantAction : MInstantAction {

	/// <summary>
	/// 目标大小
	/// </summary>
	[Header("目标大小")]
	public Vector2  _targetScale;

	protected override void doAction(){
		_transform.localScale = new Vector3(_targetScale.x,_targetScale.y,1);

	}
}
public class MScaleSimpleAction : MIntervalAction {
	/// <summary>
	/// 目标大小
	/// </summary>
	[Header("目标大小")]
	public Vector2 _targetScale;

	/// <summary>
	/// 加速度
	/// </summary>
	private Vector2 _accSpeed;


	private Vector2 _originScale;

	protected override void doBeforeRun(){
		_originScale = new Vector2(_transform.localScale.x,_transform.localScale.y);
		// The acceleration points along the change and is sized so half the change is done at half
		// time. Example: a change of magnitude 1 over 2 seconds gives 1, so 0.5 is reached at t =
		// 1. No change gives zero.
		_accSpeed = (_targetScale - _originScale).magnitude*4/_duringTime/_duringTime*(_targetScale - _originScale).normalized;
	}

	protected override void doAction(){
		//前半段加速，后半段减速
		if (_timeSincePlay<=_duringTime/2) {
			Vector2  currentScale = _accSpeed*_timeSincePlay*_timeSincePlay/2 + _originScale;
			_transform.localScale = new Vector3(currentScale.x,currentScale.y,Mathf.Max(currentScale.x,currentScale.y));
		}else if(_timeSincePlay>=_duringTime){
			// Past the end, the exact target is written so no rounding is left over.
			_transform.localScale = new Vector3(_targetScale.x,_targetScale.y,Mathf.Max(_targetScale.x,_targetScale.y));
		}else{
			Vector2 currentScale = _targetScale - _accSpeed*(_duringTime-_timeSincePlay)*(_duringTime-_timeSincePlay)/2 ;
			_transform.localScale = new Vector3(currentScale.x,currentScale.y,Mathf.Max(currentScale.x,currentScale.y));
		}

	}
}
public class MScaleSpringAction : MIntervalAction {
	/// <summary>
	/// 目标大小
	/// </summary>
	[Header("目标大小")]
	public Vector2  _targetScale;
	/// <summary>
	/// 弹簧大小
	/// </summary>
	[Header("弹簧大小")]
	public Vector2 _springScale;
	/// <summary>
	/// 到达弹簧位置时间
	/// </summary>
	private float _t1;
	/// <summary>
	/// 到达目标位置时间
	/// </summary>
	private float _t2;

	private Vector2 _originScale;

	protected override void doBeforeRun(){
		_originScale = new Vector2(_transform.localScale.x,_transform.localScale.y);

		// The two leg times relate through the fourth root of the ratio of their distances.
		// Example: spring distance 16 and return distance 1 give t = 2, so over 3 seconds the
		// overshoot takes 2 and the settle takes 1.
		float t1 = Mathf.Sqrt((_springScale - _originScale).magnitude);
		float t2 = Mathf.Sqrt((_targetScale - _springScale).magnitude);
		float t = Mathf.Abs(Mathf.Sqrt(t1/t2));
		_t2 = _duringTime/(t+1);
		_t1 = _duringTime - _t2;
	}

	protected override void doAction(){
		//我们认为弹出速度是平方运动，到达弹簧位置后，从弹簧位置的运动是开方运动
		if (_timeSincePlay<=_t1) {
			// Quadratic in the time left: at 0 this is the origin, and at _t1 it is the spring
			// scale, reached with zero speed.
			Vector2 currentScale = (_originScale-_springScale)*((_t1-_timeSincePlay)*(_t1-_timeSincePlay)/_t1/_t1) + _springScale;
			_transform.localScale = new Vector3(currentScale.x,currentScale.y,Mathf.Max(currentScale.x,currentScale.y));
		}else if(_timeSincePlay >= _duringTime){
			_transform.localScale = new Vector3(_targetScale.x,_targetScale.y,Mathf.Max(_targetScale.x,_targetScale.y));
		}else{
			// The square root of a squared positive fraction is the fraction itself, so this leg
			// changes at a constant rate from the spring scale to the target.
			Vector2 currentScale = (_targetScale-_springScale)* Mathf.Sqrt((_timeSincePlay-_t1)*(_timeSincePlay-_t1)/_t2/_t2) + _springScale;
			_transform.localScale =  new Vector3(currentScale.x,currentScale.y,Mathf.Max(currentScale.x,currentScale.y));;
		}

	}
}
