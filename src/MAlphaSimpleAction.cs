/*
 * Fades the alpha of the target's SpriteRenderer and UI Image to _alphaTarget over _duringTime.
 * The change speeds up over the first half and slows over the second, so it is smooth at both
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class MAlphaSimpleAction : MIntervalAction
{
	[Header("目标alpha值")]
	public float _alphaTarget;

	float _accAlphaSpeed;//加速度
	float _originAlpha;//初始值

	protected override void doBeforeRun ()
	{
		//获取初始alpha
		SpriteRenderer sp = this._transform.GetComponent<SpriteRenderer> ();
		if (sp) {
			_originAlpha = sp.color.a;
		}
		Image img = this._transform.GetComponent<Image> ();
		// If both components are present, the Image alpha becomes the start value.
		if (img) {
			_originAlpha = img.color.a;
		}

		// Example: alpha 0 to 1 over 2 s gives an acceleration of 1, so alpha is 0.5 at 1 s and
		// 0.875 at 1.5 s.
		_accAlphaSpeed = (_alphaTarget - _originAlpha) * 4 / _duringTime / _duringTime;//计算加速度 4为2倍时间的平方
	}

	protected override void doAction ()
	{
		float alpha;
		if (_timeSincePlay <= _duringTime / 2.0F) {
			alpha = _accAlphaSpeed * _timeSincePlay * _timeSincePlay / 2 + _originAlpha;
		} else if (_timeSincePlay >= _duringTime) {
			alpha = _alphaTarget;
		} else {
			alpha = _alphaTarget - _accAlphaSpeed * (_duringTime - _timeSincePlay) * (_duringTime - _timeSincePlay) / 2;
		}	

		SpriteRenderer sp = this._transform.GetComponent<SpriteRenderer> ();
		if (sp) {
			sp.color = new Color (sp.color.r, sp.color.g, sp.color.b, alpha);
		}
		Image img = this._transform.GetComponent<Image> ();
		if (img) {
			img.color = new Color (img.color.r, img.color.g, img.color.b, alpha);
		}
	}
}
