/*
 * Sets sortingOrder on the SpriteRenderer of this component's own object, not of _transform, to
 * _targetOrder.
 */
using UnityEngine;
using UnityEngine.UI;

public class MChangerOrderAction : MInstantAction
{
	[Header("目标")]
	public int _targetOrder;

	protected override void doAction ()
	{
		if (this.GetComponent<SpriteRenderer> ()) {
			this.GetComponent<SpriteRenderer> ().sortingOrder = _targetOrder;	
		}
	}
}
