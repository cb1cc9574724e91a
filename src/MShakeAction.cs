/*
 * Shakes the target with no end, since isOver is always false, so it runs until stopped. Every
 * 1/30 s it flips between the start angle and position plus and minus the given offsets. Every 2 s
 * it plays _musicSound through the MSenceManager on the main camera.
 */
using UnityEngine;

public class MShakeAction : MAction
{
	[Header ("旋转幅度")]
	public float _disRotate;

	[Header ("位移幅度")]
	public Vector2 _disPosition;

	float _timeSincePlay;//公用一个变量 //晃动间隔
	float _timeSound;//强行加一个声音播放
	int _rate;//晃动频率

	float _originRotate;
	Vector2 _originPosition;
	bool _isforward;

	protected override void initAction ()
	{
		//初始化变量
		_timeSincePlay = 0;
		_timeSound = 0.0F;
		_rate = 30;
		_isforward = false;
		//保存目标的初始晃动值
		_originRotate = _transform.localRotation.eulerAngles.z;
		// The start position, and the current angle used below, come from this component's own
		// transform; MGroupAction adds the component to the target, so both refer to the same
		// object there.
		_originPosition = new Vector2 (base.transform.position.x, base.transform.position.y);
	}

	protected override void updateAction ()
	{
		_timeSincePlay += Time.deltaTime;
		_timeSound += Time.deltaTime;

		if (_timeSound >= 2) {
			_timeSound = 0.0F;
			Camera.main.GetComponent<MSenceManager> ()._audioPlayer.PlayOneShot (_musicSound);
		}

		if (_timeSincePlay >= 1.0f / _rate) {
			_timeSincePlay = 0;
			if (_isforward) {
				//差值
				_transform.Rotate (new Vector3 (0, 0, _originRotate + _disRotate - base.transform.localRotation.eulerAngles.z));
				_transform.position = new Vector3 (_originPosition.x, _originPosition.y, 0) + new Vector3 (_disPosition.x, _disPosition.y, 0);
			} else {
				_transform.Rotate (new Vector3 (0, 0, _originRotate - _disRotate - base.transform.localRotation.eulerAngles.z));
				_transform.position = new Vector3 (_originPosition.x, _originPosition.y, 0) - new Vector3 (_disPosition.x, _disPosition.y, 0);
			}
			_isforward = _isforward ? false : true;
		}
	}

	//持续运动
	protected override bool isOver ()
	{
		return false;
	}
}
