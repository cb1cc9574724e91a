/*
 * Loops the Spine animation _actionName on track 0 at normal speed, then sets the time scale to 0
 * once _duringTime has passed, which freezes it; stopping the action changes nothing.
 */
using UnityEngine;
using Spine.Unity;

using Spine;

public class MSpineAction : MIntervalAction
{
	[Header ("spine名称")]
	public string _actionName;
	SkeletonAnimation _spineAnim;

	//播放spine动画
	protected override void doBeforeRun ()
	{
		_spineAnim = this._transform.GetComponent<SkeletonAnimation> ();//获取spine的组件
		//初始化
		_spineAnim.state.SetAnimation (0, _actionName, true);
		//从第一帧循环
		_spineAnim.state.TimeScale = 1.0F;//默认值为1
	}

	//动作执行
	protected override void doAction ()
	{
		//时间到了
		if (_timeSincePlay >= _duringTime) {
			_spineAnim.state.TimeScale = 0;
		}
	}

	protected override void doOnStop ()
	{
	}
}
