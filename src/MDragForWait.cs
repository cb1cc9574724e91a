/*
 * Drag object that gates other drags: touching its target i runs _fixedAction[i], snaps the object
 * back to its origin and hides the arrows. Target i is marked fixed only when the matching
 * _dragToPos[i] reports all its own targets fixed through callfunc. callfunc then releases that
 * drag and runs _resumeAction, whose end re-enables this object.
 */
using UnityEngine;
using DG.Tweening;
public class MDragForWait : MDragToPos {
	[Header("获取动画")]
	public MAction[]       	_fixedAction;
	[Header("恢复动画")]
	public MAction			_resumeAction;
	[Header("待出现的")]
	public MDragToPos[]  	_dragToPos;
	protected override void init ()
	{
		base.init ();
		for (int i=0; i<_dragToPos.Length; i++) {
			_dragToPos[i]._allFixedCallfunc = callfunc;
			_dragToPos[i]._releaseAction = _resumeAction;
		}
		_resumeAction._overCallFunc = setEnable;
	}
	protected override bool getFixed (int index)
	{
		return false;
	}
	protected override void doOnIndex (int index)
	{
		_fixedAction[index].runAction ();
		if (_arrows != null && _arrows.Length > 0) {
			for(int i=0; i<_target.Length; i++ ){
				_arrows[i].transform.localScale = new Vector3(0f, 0f, 1f);
			}
		}
		transform.position = new Vector3 (_originPosition.x, _originPosition.y);
		transform.localScale = new Vector3 (_originScale.x, _originScale.y,1f);
		// With _wraped cleared, the pointer-up skips onFingerUp, so no release move or disable
		// follows.
		_wraped = false;
	}
	private void callfunc( MDragToPos drag ){
		// Matches by position, so _dragToPos must list its drags in the same order as _target.
		for(int i=0; i<_dragToPos.Length; i++ ){
			if( _dragToPos[i] == drag )
			{
				_isFixed[i] = true;
				_dragToPos[i].doReleaseAction();
				_resumeAction.runAction();
				break;
			}
		}
	}
	public override void initData ()
	{
		base.initData ();
		for(int i=0; i< _dragToPos.Length; i++ ){
			//动画
			if(_dragToPos[i]._arrows != null && _dragToPos[i]._arrows.Length > 0){
				for(int j=0; j<  _dragToPos[i]._arrows.Length; j++ ){
					MAction[] actions = _dragToPos[i]._arrows[j].GetComponents<MAction>();
					for(int k=0; k<actions.Length; k++ ){
						actions[k].pause();
					}
					// Arrow j of each waited drag is placed 0.3 right of that drag's target j, at
					// the top edge of its catch range, while the arrow's actions are paused.
					_dragToPos[i]._arrows[j].transform.position = new Vector3(
						_dragToPos[i]._target[j].position.x + 0.3f,
						_dragToPos[i]._target[j].position.y + _dragToPos[i]._fixedDis[j].y,
						0f
						);
				}
			}
			if(_dragToPos[i]._arrows != null && _dragToPos[i]._arrows.Length > 0){
				for(int j=0; j<  _dragToPos[i]._arrows.Length; j++ ){
					MAction[] actions = _dragToPos[i]._arrows[j].GetComponents<MAction>();
					for(int k=0; k<actions.Length; k++ ){
						actions[k].resume();
					}
					
				}
			}
			_dragToPos[i].setIsFixed();
		}
	}

}
