using UnityEngine;

/// <summary>
/// 操作类
/// </summary>
public class MDelayAction : MIntervalAction
{
	/// <summary>
	/// Does nothing; the base class just waits _duringTime before finishing.
	/// </summary>
	protected override void doBeforeRun ()
	{
	}

	protected override void doAction ()
	{
	
	}
}
