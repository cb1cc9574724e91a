/*
 * Drag object whose targets open a layer instead of being fixed directly: hitting a target shakes
 * the object around _pos, returns it to its origin and then opens _layer at that index. The
 * layer's success callback marks the target fixed and closes the layer, and the end of the layer's
 * out action re-enables dragging. resetDrag undoes an interrupted run.
 */
using UnityEngine;

public class MDragForALayer : MDragToPos {
	[Header("待出现的")]
	public MLayer    _layer;
	public Vector2   _pos;
	[Header("是否在碰撞点出现")]
	public bool		 _isShowOnPoint = true;
	protected override void init ()
	{
		base.init ();
		_layer._outAction._overCallFunc = setEnable;
		_layer._successedCallfunc = callfunc;
	}
	/// <summary>
	/// A target is never fixed on contact; only callfunc fixes it, after the layer succeeds.
	/// </summary>
	protected override bool getFixed (int index)
	{
		return false;
	}

	protected override void onDragStart ()
	{
		Camera.main.GetComponent<MSenceManager>()._globalPrompt.stopPrompt();
		Camera.main.GetComponent<MSenceManager>().setSceneDisable();
		// Sets the component's own enabled flag, which is separate from _enabled.
		enabled = true;
	}
	protected override void doOnIndex (int index)
	{
		MGroupAction setOriginAction = gameObject.AddComponent<MGroupAction> ();
		setOriginAction._ak_kind = new MGroupAction.ActionKind[]{ MGroupAction.ActionKind.AK_posToSimple, MGroupAction.ActionKind.AK_scaleSimple
			, MGroupAction.ActionKind.AK_rotateSimple };
		setOriginAction._ak_transform = new Transform[]{ transform, transform, transform };
		setOriginAction._ak_runTimeDelay = new float[]{ 0, 0, 0 };
		setOriginAction._ak_fPara = new float[]{ 0, 0, 0 ,0};
		setOriginAction._ak_vec2Para = new Vector2[]{ _originPosition, _originScale};
		setOriginAction.setAutoDestory (true);

		_layer.setIndex (index);
		_layer.initCallfunc ();
		if(_isShowOnPoint)
			_layer.transform.position = _target [index].position;


		MGroupAction setPosAction = gameObject.AddComponent<MGroupAction> ();
		setPosAction._ak_kind = new MGroupAction.ActionKind[]{ 
					MGroupAction.ActionKind.AK_posToSimple, 
					MGroupAction.ActionKind.AK_posToSimple, 
					MGroupAction.ActionKind.AK_posToSimple, 
					MGroupAction.ActionKind.AK_posToSimple
		};
		setPosAction._ak_transform = new Transform[]{ transform, transform, transform, transform };
		setPosAction._ak_runTimeDelay = new float[]{ 0, 0.5f, 0.5f, 0.5f };

		setPosAction._ak_fPara = new float[]{ 0.5f, 0.5f, 0.5f, 0.5f };
		setPosAction.setAutoDestory (true);

		// The first move goes to _pos, then to three offsets around it such as _pos + (-0.2,
		// -0.3), which makes the shake.
		setPosAction._ak_vec2Para = new Vector2[]{ _pos, _pos + new Vector2( -0.2f, -0.3f)
			, _pos + new Vector2( 0.3f, -0.1f), _pos + new Vector2( -0.3f, -0.2f),  };
		setPosAction._nextAction = setOriginAction;
		setPosAction.runAction ();
		setOriginAction._overCallFunc = ()=>{
			_layer.openLayer();
		};
		
		// With _wraped and _enabled both cleared, the coming pointer-up skips onFingerUp, so no
		// release move competes with the shake.
		setDisble ();
		_wraped = false;
	}
	private void callfunc( int index ){
		_isFixed [index] = true;
		_layer.closeLayer();
	}
	public void resetDrag(){
		MAction[] events = gameObject.GetComponents<MAction> ();
		for(int i=0; i< events.Length; i++ ){
			events[i]._nextAction = null;
			events[i]._overCallFunc = null;
			events[i].stopAction ();
		}
		transform.position = new Vector3 (_originPosition.x, _originPosition.y, 0f);
		transform.localScale = new Vector3 (_originScale.x, _originScale.y, 1f);
		// Rotating by minus the current z angle brings the z rotation back to 0.
		transform.Rotate (new Vector3 (0f, 0f, -transform.rotation.eulerAngles.z));
		_enabled = true;
		Camera.main.GetComponent<MSenceManager>().setSceneEnable();
	}
	
}
