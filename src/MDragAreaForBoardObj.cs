/*
 * On reaching the area, runs the optional self action, then chains the release, the self board's
 * close and the target board's open.
 */
using UnityEngine;

public class MDragAreaForBoardObj : MDragRorAreaObj {
	[Header("自身动作(可选)")]
	public MAction    	_selfAction;
	[Header("自身Board")]
	public MBoard    	_selfBoard;
	[Header("目标Board")]
	public MBoard    	_targetBoard;
	public override void init(){
		if (_selfAction) {
			_selfAction._overCallFunc = fixedCallfunc;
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
		doReleaseAction()._nextAction = _selfBoard._closeAction;
		_selfBoard._closeAction._nextAction = _targetBoard._openAction;
		_selfBoard._closeAction._overCallFunc = overCallfunc;
	}
	/// <summary>
	/// After the first chained close ends, later closes of the self board call setBoraderEnable
	/// instead.
	/// </summary>
	private void overCallfunc(){
		_selfBoard._closeAction._overCallFunc = _selfBoard.setBoraderEnable;
	}
}
