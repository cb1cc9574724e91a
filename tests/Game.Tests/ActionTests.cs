using UnityEngine;
using Xunit;

public class ActionTests : Scene {
	[Fact]
	public void A1_DelayActionCallsBackAndDestroysItself() {
		MDelayAction delay = Make<MDelayAction>();
		MDelayAction next = delay.gameObject.AddComponent<MDelayAction>();
		next._duringTime = 10;
		int called = 0;
		delay._duringTime = 1;
		delay._overCallFunc = () => called++;
		delay._nextAction = next;
		delay.setAutoDestory(true);
		delay.runAction();
		Host.Run(0.5f);
		delay.runAction();
		Host.Run(0.6f);
		Assert.Equal(1, called);
		Assert.True(next.isAction());
		Assert.True(delay == null);
	}
}
