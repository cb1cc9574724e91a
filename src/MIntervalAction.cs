/*
 * Base for timed actions: initAction zeroes the clock and calls doBeforeRun once, each update adds
 * Time.deltaTime and calls doAction, and isOver turns true once the clock reaches _duringTime.
 */
using UnityEngine;

/// <summary>
/// 操作类
/// </summary>
public abstract class MIntervalAction : MAction
{
	[Header("设定动作时间")]
	public float _duringTime;//设定时间

	protected float _timeSincePlay;//动作过去的时间

	protected abstract void doBeforeRun ();//只执行一次的动作 如果无参数不设置为abstract即可

	protected abstract void doAction ();//动作执行

	protected override void initAction ()
	{
		//先判断是否为瞬间移动
		if (_duringTime < 0) {//小于0的为瞬间移动
			// A negative duration skips doBeforeRun, freezes the clock and never finishes.
			return;
		}
		_timeSincePlay = 0;
		doBeforeRun ();
	}

	protected override void updateAction ()
	{
		if (_duringTime >= 0) {//瞬间结束的动作
			_timeSincePlay += Time.deltaTime;
		}
		doAction ();
	}

	protected override bool isOver ()
	{
		//先判断是否为瞬间移动
		if (_duringTime < 0) {//小于0的为瞬间移动
			return false;
		}
		//正常动作判断
		if (_timeSincePlay >= _duringTime) {
			return true;
		}
		return false;
	}

}
