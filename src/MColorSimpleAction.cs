/*
 * Eases the color and alpha of the target's SpriteRenderer and UI Image toward _colorTarget and
 * _alphaTarget over _duringTime, speeding up over the first half and slowing over the second.
 * doBeforeRun captures the start values and the accelerations once. doAction then evaluates the
 * curve from the elapsed time on each update.
 */
using UnityEngine;
using UnityEngine.UI;


public class MColorSimpleAction : MIntervalAction
{
	[Header("目标alpha值")]
	public float _alphaTarget;//目标alpha值

	[Header("目标颜色值")]
	public Vector3 _colorTarget;//目标颜色值

	float _accAlphaSpeed;//加速度
	Vector3 _accColorSpeed;//加速度

	float _originAlpha;//初始值
	Vector3 _originColor;//初始值

	protected override void doBeforeRun ()
	{
		//获取初始alpha
		SpriteRenderer sp = this._transform.GetComponent<SpriteRenderer> ();
		if (sp) {
			_originAlpha = sp.color.a;
			_originColor = new Vector3 (sp.color.r, sp.color.g, sp.color.b);
		}
		Image img = this._transform.GetComponent<Image> ();
		// If both components are present, the Image color becomes the start value.
		if (img) {
			_originAlpha = img.color.a;
			_originColor = new Vector3 (img.color.r, img.color.g, img.color.b);
		}

		//计算加速度
		_accAlphaSpeed = (_alphaTarget - _originAlpha) * 4 / _duringTime / _duringTime;//计算加速度 4为2倍时间的平方
		// Magnitude times the normalized direction gives back the color difference, so each
		// channel follows the same curve as alpha; an unchanged color normalizes to zero and stays
		// where it is.
		_accColorSpeed = (_colorTarget - _originColor).magnitude * 4 / _duringTime / _duringTime * (_colorTarget - _originColor).normalized;//计算加速度 4为2倍时间的平方
	}

	protected override void doAction ()
	{
		float alpha;
		Vector3 color;
		if (_timeSincePlay <= _duringTime / 2.0F) {
			alpha = _accAlphaSpeed * _timeSincePlay * _timeSincePlay / 2 + _originAlpha;
			color = _accColorSpeed * _timeSincePlay * _timeSincePlay / 2 + _originColor;
		} else if (_timeSincePlay >= _duringTime) {
			alpha = _alphaTarget;
			color = new Vector3 (_colorTarget.x, _colorTarget.y, _colorTarget.z);
		} else {
			alpha = _alphaTarget - _accAlphaSpeed * (_duringTime - _timeSincePlay) * (_duringTime - _timeSincePlay) / 2;
			color = _colorTarget - _accColorSpeed * (_duringTime - _timeSincePlay) * (_duringTime - _timeSincePlay) / 2;
		}	

		SpriteRenderer sp = this._transform.GetComponent<SpriteRenderer> ();
		if (sp) {
			sp.color = new Color (color.x, color.y, color.z, alpha);
		}
		Image img = this._transform.GetComponent<Image> ();
		if (img) {
			img.color = new Color (color.x, color.y, color.z, alpha);
		}
	}
}
