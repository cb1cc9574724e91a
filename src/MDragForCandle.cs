/*
 * Drives a two-stage drag: the match is first dragged over the matchbox to light it, and the lit
 * match is then dragged onto each candle. While unlit, a strike only counts if the Image shows
 * _dragSprite. Once lit, each move checks the unlit candles and lights at most one, running its
 * action. A new press puts the fire out, and the drag-to-position callback fires when the last
 * candle is lit.
 */
using UnityEngine;
using UnityEngine.UI;

public class MDragForCandle : MDragObj
{
	[Header("火柴盒")]
	public Transform _marchBox;
	[Header("火柴盒大小")]
	public Vector2 _marchSize;
	[Header("蜡烛")]
	public Transform[] _candles;
	[Header("蜡烛大小")]
	public Vector2[] _candleSizes;
	/// <summary>
	/// True while the match is lit; it decides whether onDragMoveed tests the matchbox or the
	/// candles.
	/// </summary>
	bool _isMarched;
	[Header("点蜡烛动作")]
	public MAction[] _candleAction;
	[Header("点燃后的火柴")]
	public Sprite _firedCandle;
	public ParticleSystem _fireParticle;
	public MPrompt _candlePrompt;
	public Vector2 _candleProptPos;

	bool[] _isFixeds;
	int _fixedCount;

	public override void init()
	{
		_isFixeds = new bool[_candles.Length];
		_fixedCount = 0;
		_isMarched = false;
	}

	public void fireTheMarch()
	{
		// Shows the particle at a tenth of unit scale; clearTheFire hides it again by scaling it
		// to zero.
		GetComponent<Image>().sprite = _firedCandle;
		_isMarched = true;
		_fireParticle.transform.localScale = Vector3.one * 0.1f;
		_fireParticle.Play();
	}

	public void clearTheFire()
	{
		_isMarched = false;
		_fireParticle.transform.localScale = Vector3.zero;
		_fireParticle.Stop();
	}

	protected override void onFingerDown(Vector2 pos)
	{
		if (_fixedCount < _candles.Length)
		{
			// Each new touch starts unlit and its fire goes out, so the match must be struck again
			// after every release.
			clearTheFire();
			if (_prompts.Length > 0)
			{
				_prompts[0].playPrompt();
			}
		}
	}

	protected override void onDragMoveed(Vector2 pos)
	{
		if (!_isMarched)
		{
			if (GetComponent<Image>().sprite == _dragSprite)
			{
				Vector2 dis = new Vector2(_marchBox.position.x, _marchBox.position.y) - new Vector2(transform.position.x, transform.position.y);

				// The matchbox test uses a rectangle of _marchSize centred on the box: a size of
				// (2,1) accepts offsets up to 1 sideways and 0.5 up or down.
				if (Mathf.Abs(dis.x) <= (_marchSize.x / 2) && Mathf.Abs(dis.y) <= (_marchSize.y / 2))
				{
					_isMarched = true;
					fireTheMarch();
					if (_prompts.Length > 0)
					{
						_prompts[0].stopPrompt();
					}
					// The candle prompt is shown only while unlit candles remain.
					if (_fixedCount < _candles.Length)
					{
						_candlePrompt.setPos(_candleProptPos);
						_candlePrompt.playPrompt();
					}
				}
			}
		}
		else {
			// Candles are checked in array order and the return stops at the first hit, so one
			// move lights at most one candle.
			for (int i = 0; i < _candles.Length; i++)
			{
				if (!_isFixeds[i])
				{
					Vector2 dis = new Vector2(_candles[i].position.x, _candles[i].position.y) - new Vector2(transform.position.x, transform.position.y);

					if (Mathf.Abs(dis.x) <= (_candleSizes[i].x / 2) && Mathf.Abs(dis.y) <= (_candleSizes[i].y / 2))
					{
						_isFixeds[i] = true;
						_candleAction[i].runAction();
						_fixedCount++;
						_candlePrompt.stopPrompt();
						if (_fixedCount == _candles.Length && _dragToPosCallfunc != null)
						{
							_dragToPosCallfunc(_toolId);
						}
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the candle prompt is stopped; the base onFingerUp is not called.
	/// </summary>
	protected override void onFingerUp(Vector2 pos)
	{
		_candlePrompt.stopPrompt();
	}
}
