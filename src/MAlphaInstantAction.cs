/*
 * Sets the alpha of the target's SpriteRenderer and UI Image, whichever are present, to
 * _alphaTarget in one step, leaving red, green and blue unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAlphaInstantAction : MInstantAction
{
	[Header("目标alpha值")]
	public float _alphaTarget;//目标alpha值

	protected override void doAction ()
	{
		SpriteRenderer sp = this._transform.GetComponent<SpriteRenderer> ();
		if (sp) {
			sp.color = new Color (sp.color.r, sp.color.g, sp.color.b, _alphaTarget);
		}

		Image img = this._transform.GetComponent<Image> ();
		if (img) {
			img.color = new Color (img.color.r, img.color.g, img.color.b, _alphaTarget);
		}
	}

}
