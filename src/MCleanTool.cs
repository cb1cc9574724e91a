/*
 * Makes each drag target need several rubs: every drag-move event that lands inside an unfixed
 * target's range counts as one clean and starts a fade or shrink on that target. The counts live
 * in _cleanedCount, which init sizes to match _target. The base class calls getFixed after each
 * doOnIndex, so a target becomes fixed once its count reaches its _neededCount.
 */
using UnityEngine;

public class MCleanTool:MDragToPos {
	public enum CleanMode{
		CM_scale,
		CM_alpha,
	};
	[Header("需要清除的次数")]
	public int[]    _neededCount;
	[Header("掉色动画的时间")]
	public float[]  _cleanTime;
	private int[]  _cleanedCount;
	[Header("清除模式")]
	public CleanMode  _cleanMode = CleanMode.CM_alpha;
	protected override void init(){
		base.init ();
		_cleanedCount = new int[_target.Length];
	}
	public override void onReset ()
	{
		base.onReset ();
		for(int i=0; i<_cleanedCount.Length; i++ ){
			_cleanedCount[i] = 0;
			var cspr = _target[i].GetComponent<UnityEngine.UI.Image>();
			if(cspr!= null)
				cspr.color = new Color( cspr.color.r, cspr.color.g, cspr.color.b, 1.0f);
			else
			{
				var tep = _target[i].GetComponent<SpriteRenderer>();
				tep.color = new Color(tep.color.r, tep.color.g, tep.color.b, 1.0f);
			}

		}
	}
	protected override void doOnIndex( int index)
	{
		if (_dragToPosCallfunc != null)
		{
			_dragToPosCallfunc(new Vector2(_target[index].position.x, _target[index].position.y), this);
		}

		if (_cleanedCount [index] < _neededCount [index]) {
			clean (index);
			_cleanedCount [index] ++;
		}
	}
	protected override bool getFixed(int index){
		if( _cleanedCount [index] >= _neededCount [index] )
			return true;
		else
			return false;
	}
	private void clean( int index ){
		switch (_cleanMode) {
		case CleanMode.CM_alpha:
			// Stops fades still running from earlier cleans so only the new fade drives the color.
			MAction[] ac = _target[index].GetComponents<MColorSimpleAction>();
			for(int j=0; j< ac.Length; j++ )
				ac[j].stopAction();

			// Alpha left after this clean: with 3 needed, the three cleans give 2/3, 1/3 and then
			// 0.
			float alpha = (_neededCount[index] - _cleanedCount[index]-1) / (float)_neededCount[index];
			MColorSimpleAction cAction = _target [index].gameObject.AddComponent<MColorSimpleAction> ();
			cAction._duringTime = _cleanTime[index];
			cAction._alphaTarget = alpha;

			// The current RGB is kept as the target color, so only alpha changes.
			var cspr = _target[index].GetComponent<UnityEngine.UI.Image>();
			if(cspr != null)
				cAction._colorTarget = new Vector3( cspr.color.r, cspr.color.g, cspr.color.b);
			else
			{
				var tep = _target[index].GetComponent<SpriteRenderer>();
				cAction._colorTarget = new Vector3(tep.color.r, tep.color.g, tep.color.b);
			}
			cAction._transform = _target [index].transform;
			cAction.setAutoDestory  (true);
			cAction.runAction ();
			break;
		case CleanMode.CM_scale:
			MAction[] actions = _target[index].GetComponents<MScaleSpringAction>();
			for(int j=0; j< actions.Length; j++ )
				actions[j].stopAction();

			// The spring scale is 0.2 above the current scale on each axis, and the final scale is
			// zero.
			Vector2 springVec = new Vector2 (_target [index].localScale.x + 0.2f, _target [index].localScale.y + 0.2f);
			MScaleSpringAction temp = _target [index].gameObject.AddComponent<MScaleSpringAction> ();
			temp._duringTime = _cleanTime[index];
			temp._targetScale = Vector2.zero;
			temp._springScale = springVec;
			temp._transform = _target [index].transform;
			temp.setAutoDestory(true);
			temp.runAction ();
			break;
		default:
			break;
		}
	}
	
}
