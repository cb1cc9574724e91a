/*
 * Pops each indexed target in with a spring-scale action that removes itself, using that index's
 * time from _addTime.
 */
using UnityEngine;

public class MAddThingTool : MDragToPos {
	[Header("添加动作的时间")]
	public float[] _addTime;
	protected override void doOnIndex(int index){
		
		MScaleSpringAction temp = _target[index].gameObject.AddComponent<MScaleSpringAction>();
		temp.setAutoDestory(true);
		temp._duringTime = _addTime[index];
		// One random factor keeps both axes equal, and the spring size overshoots it by 0.2.
		float sizePara = Random.Range(0.8f, 1f);
		temp._targetScale = new Vector2(sizePara, sizePara);
		temp._springScale = new Vector2(0.2f+sizePara, 0.2f+sizePara);
		temp._transform = _target[index].transform;
		temp.runAction();
	}
}
