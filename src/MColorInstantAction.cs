/*
 * Sets the target's SpriteRenderer and UI Image, whichever are present, at once to a color with
 * red, green and blue from _colorTarget x, y, z and alpha from _alphaTarget.
 */
using UnityEngine;
using UnityEngine.UI;


public class MColorInstantAction : MInstantAction
{
	[Header("目标alpha值")]
	public float _alphaTarget;//目标alpha值

	[Header("目标颜色值")]
	public Vector3 _colorTarget;//目标颜色值

	protected override void doAction ()
	{
		SpriteRenderer sp = this._transform.GetComponent<SpriteRenderer> ();
		if (sp) {
			sp.color = new Color (_colorTarget.x, _colorTarget.y, _colorTarget.z, _alphaTarget);
		}
		Image img = this._transform.GetComponent<Image> ();
		if (img) {
			img.color = new Color (_colorTarget.x, _colorTarget.y, _colorTarget.z, _alphaTarget);
		}
	}	
}
