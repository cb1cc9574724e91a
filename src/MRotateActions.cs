using UnityEngine;

public class MRotateInstantAction : MInstantAction {
	/// <summary>
	/// 目标角度
	/// </summary>
	[Header("目标角度")]
	public float _targetRatation;

	protected override void doAction(){

		// Rotates by the difference from the current local z so the result ends at the target
		// angle.
		_transform.Rotate(new Vector3(0f,0f,_targetRatation-_transform.localRotation.eulerAngles.z));

	}
}

public class MRotateSimpleAction : MIntervalAction {
	/// <summary>
	/// 目标角度
	/// </summary>
	[Header("目标角度")]
	public float _targetRotate;
	/// <summary>
	/// 加速度
	/// </summary>
	private float _accSpeed;


	private float _originRotate;

	protected override void doBeforeRun(){
		// eulerAngles.z reads in 0..360, so it is taken back into -180..180: from -30 (read as 330)
		// to 0 it turns by 30, while a target of 360 from 0 is still one full turn.
		_originRotate = MathTool.MinRotateIn360(_transform.localRotation.eulerAngles.z);
		_accSpeed = (_targetRotate-_originRotate)*4/_duringTime/_duringTime;
	}

	protected override void doAction(){
		//前半段加速，后半段减速
		if (_timeSincePlay<=_duringTime/2) {
			float  currentRotate = _accSpeed*_timeSincePlay*_timeSincePlay/2 + _originRotate;
			// Applies a delta against the current angle rather than setting it, so other rotation
			// on the same transform is overwritten each frame.
			_transform.Rotate(new Vector3(0f,0f,currentRotate-_transform.localRotation.eulerAngles.z));
		}else if(_timeSincePlay>=_duringTime){
			_transform.Rotate(new Vector3(0f,0f,_targetRotate-_transform.localRotation.eulerAngles.z));
		}else{
			float currentRotate = _targetRotate - _accSpeed*(_duringTime-_timeSincePlay)*(_duringTime-_timeSincePlay)/2 ;
			_transform.Rotate(new Vector3(0f,0f,currentRotate-_transform.localRotation.eulerAngles.z));
		}
	}
}

public class MRotateSpringAction : MIntervalAction {
	/// <summary>
	/// 目标角度
	/// </summary>
	[Header("目标角度")]
	public float  _targetRotate;
	/// <summary>
	/// 弹簧角度
	/// </summary>
	[Header("弹簧角度")]
	public float _springRotate;
	/// <summary>
	/// 到达弹簧位置时间
	/// </summary>
	private float _t1;
	/// <summary>
	/// 到达目标位置时间
	/// </summary>
	private float _t2;

	private float _originRotate;
	/// <summary>
	/// Tracks the last angle this action applied so each frame rotates only by the change, avoiding
	/// the 0..360 wrap of eulerAngles.
	/// </summary>
	private float _oldRotate;

	protected override void doBeforeRun(){
		// As in the simple rotation, the origin is read in -180..180.
		_originRotate = MathTool.MinRotateIn360(_transform.localRotation.eulerAngles.z);
		_oldRotate = _originRotate;
		// Time split between legs uses the fourth root of each angular distance, as in the spring
		// move.
		float t1 = Mathf.Sqrt(Mathf.Abs(_springRotate - _originRotate));
		float t2 = Mathf.Sqrt(Mathf.Abs(_targetRotate - _springRotate));
		float t = Mathf.Abs(Mathf.Sqrt(t1/t2));
		_t2 = _duringTime/(t+1);
		_t1 = _duringTime - _t2;
	}

	protected override void doAction(){
		//我们认为弹出速度是做次方运动，到达弹簧位置后，从弹簧位置的运动是开方运动
		if (_timeSincePlay<=_t1) {
			// Quadratic ease that reaches the spring angle with zero speed at _t1.
			float  currentRotate = (_originRotate-_springRotate)*((_t1-_timeSincePlay)*(_t1-_timeSincePlay)/_t1/_t1) + _springRotate;
			_transform.Rotate(new Vector3(0f,0f,currentRotate-_oldRotate));
			_oldRotate = currentRotate;
		}else if(_timeSincePlay >= _duringTime){
			// Final frame rotates by whatever remains so the end angle is exactly the target.
			_transform.Rotate(new Vector3(0f,0f,_targetRotate-_oldRotate));
			_oldRotate = _targetRotate;
		}else{
			float  currentRotate = (_targetRotate-_springRotate)* Mathf.Sqrt((_timeSincePlay-_t1)*(_timeSincePlay-_t1)/_t2/_t2) + _springRotate;
			_transform.Rotate(new Vector3(0f,0f,currentRotate-_oldRotate));
			_oldRotate = currentRotate;
		}
	}
}
