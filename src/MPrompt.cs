using UnityEngine;

/// <summary>
/// Moves a hint sprite through a list of offsets in an endless loop. playPrompt makes the sprite
/// opaque, builds one move action per offset through initAction, links them into a cycle and runs
/// the first. stopPrompt hides the sprite, destroys the actions and snaps it back to _originPos.
/// The scene manager's global prompt is shared by all instances: when another prompt plays, the
/// global one is stopped after a one-second delay and again when the first move ends.
/// </summary>
public class MPrompt : MonoBehaviour {
	[Header("依次移动的距离")]
	public Vector2[] _moveDiss;
	[Header("移动一个单位距离所用时间")]
	public float _moveUnitTime;
	[Header("是否缓冲速度")]
	public bool _isSimpleMove = true;
	[Header	("移动完毕之后是否放回")]
	public bool _isReturnToOrigin;
	private bool _isPlay;
	private MAction[] _actions;
	private Vector2 _originPos;

	private MPrompt prompt;
	// Use this for initialization
	void Start () {
		prompt = Camera.main.GetComponent<MSenceManager> ()._globalPrompt;
	}
	
	//执行特效
	public void playPrompt(){
		if (!_isPlay) {
			_isPlay = true;
			initAction ();
			Color c = transform.GetComponent<SpriteRenderer> ().color;
			transform.GetComponent<SpriteRenderer> ().color = new Color (c.r, c.g, c.b, 1);
			// The last action links back to the first, so the moves repeat until stopPrompt
			// destroys them.
			for (int i = 0; i < _actions.Length; i++) {
				if (i == _actions.Length - 1) {
					_actions [i]._nextAction = _actions [0];
				} else {
					_actions [i]._nextAction = _actions [i + 1];
				}
			}

			// The global prompt skips scheduling a stop of itself.
			if(prompt != this){
				MDelayAction actionAuto = prompt.gameObject.AddComponent<MDelayAction>();
				actionAuto._duringTime = 1;
				actionAuto._overCallFunc = prompt.stopPrompt;
				actionAuto.setAutoDestory(true);
				actionAuto.runAction();
			}

			// Started only after every link is set, so the chain continues past the first move.
			_actions [0].runAction ();

		}
	}

	//取消特效，还原位置
	public void stopPrompt(){
		if (_isPlay) {
			Color c = transform.GetComponent<SpriteRenderer> ().color;
			transform.GetComponent<SpriteRenderer> ().color = new Color (c.r, c.g, c.b, 0);
			_isPlay = false;
			for (int i = 0; i < _actions.Length; i++) {
				Destroy (_actions [i]);
			}
		}

		// Runs even when nothing is playing, so setPos always ends on the stored origin.
		transform.position = new Vector3 (_originPos.x, _originPos.y, 0);
	}

	//设置位置
	public void setPos(Vector2 newPos){
		stopPrompt ();
		transform.position = new Vector3 (newPos.x, newPos.y, 0);
		_originPos = newPos;
	}

	public void initAction(){
		_originPos = new Vector2 (transform.position.x, transform.position.y);

		int lengthCount;
		if (_isReturnToOrigin) {
			// One extra slot holds the instant step that returns the sprite to its start.
			lengthCount = _moveDiss.Length + 1;
		} else {
			lengthCount = _moveDiss.Length;
		}

		// Collects the negated sum of all offsets: moves (1,0) and (0,2) give (-1,-2), which the
		// return step applies.
		Vector2 lastTotalDis = Vector2.zero;
		_actions = new MAction[lengthCount];
		if (_isSimpleMove) {
			for (int i = 0; i < _moveDiss.Length; i++){
				MSimpleMoveBy moveAction = gameObject.AddComponent<MSimpleMoveBy> ();
				moveAction._transform = transform;
				moveAction._targetDis = _moveDiss [i];
				// Duration grows with distance: a unit time of 0.5 and offset (3,4), length 5,
				// give 2.5 seconds.
				moveAction._duringTime = _moveUnitTime * _moveDiss [i].magnitude;
				_actions [i] = moveAction;
				lastTotalDis -= _moveDiss [i];
			}
		} else {
			for (int i = 0; i < _moveDiss.Length; i++){
				MMoveBy moveAction = gameObject.AddComponent<MMoveBy> ();
				moveAction._transform = transform;
				moveAction._targetDis = _moveDiss [i];
				moveAction._duringTime = _moveUnitTime * _moveDiss [i].magnitude;
				_actions [i] = moveAction;
				lastTotalDis -= _moveDiss [i];
			}
		}

		if (_isReturnToOrigin) {
			MPositionByInstantAction moveAction = gameObject.AddComponent<MPositionByInstantAction> ();
			moveAction._transform = transform;
			moveAction._disPosition = lastTotalDis;
			_actions [_moveDiss.Length] = moveAction;
		}

		// Only the first action carries this callback, so the global prompt stops when the first
		// move finishes.
		_actions [0]._overCallFunc = ()=>{
			if (prompt != this){
				prompt.stopPrompt();
			}
		};
	}
}
