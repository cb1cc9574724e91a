/*
 * Counts unpaused frame time from zero and stops once the count plus one more frame's delta
 * reaches _duringTime. For example, 1 second with 0.1 s frames stops after nine frames, and a
 * duration of 0 stops on the first Update.
 */
using UnityEngine;

/// <summary>
/// 延时动作 
/// 用于使某种动作延时执行或延时停止
/// </summary>
public class MDelayAction : MAction {

    [Header("延时时间")]
    public float _duringTime;           //   延时时长
    
    private float _timeCount;

	protected override void doOnStop() {
	}

	protected override bool isOver() {
        return _timeCount + Time.deltaTime >= _duringTime;
    }
    
    protected override void initAction() {
        _timeCount = 0;
    }

    protected override void updateAction() {
        _timeCount += Time.deltaTime;
    }
	
}
