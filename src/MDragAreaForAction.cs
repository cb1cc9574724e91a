/*
 * On reaching the area, runs the optional _selfAction, whose end callback releases the drag and
 * runs _targetAction; without it, both happen at once.
 */
using UnityEngine;

public class MDragAreaForAction : MDragRorAreaObj {
	[Header("自身动作(可选)")]
	public MAction    	_selfAction;
	[Header("目标动作")]
	public MAction    _targetAction;
	public override void init(){
		if (_selfAction) {
			_selfAction._overCallFunc = fixedCallfunc;
			_selfAction._nextAction = _targetAction;
		}
	}
	
	protected override void OnfixedPoint( Vector2 pos ){
		if (_selfAction) {
			_selfAction.runAction();
		} else {
			fixedCallfunc();
		}
	}
	private void fixedCallfunc(){
		doReleaseAction ();
		_targetAction.runAction ();
	}
}
