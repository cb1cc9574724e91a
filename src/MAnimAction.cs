/*
 * Turns on the target's Animator and calls Play when the action starts, then stops and disables
 * the Animator when the action stops.
 */
using UnityEngine;

public class MAnimAction : MIntervalAction
{
	Animator _anim;
	//播放Animator动画
	protected override void doBeforeRun ()
	{
		_anim = this._transform.GetComponent<Animator> ();//获取Animator组件
		_anim.enabled = true;
		//开始动画
		_anim.Play (0);
	}

	//动作执行
	protected override void doAction ()
	{

	}

	protected override void doOnStop ()
	{
		_anim.Stop ();
		_anim.enabled = false;
	}
}
