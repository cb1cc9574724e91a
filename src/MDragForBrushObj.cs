/*
 * Turns the dragged object into a brush that paints on a RenderTexturePainter at the object's
 * screen position on press and on every drag step, while tracking a set of check points. initPen
 * must run, through init, before any touch, because it sizes _isTouchedPoint. A point counts as
 * cleaned once the brush centre falls inside its rectangle. At 80% cleaned the canvas switches to
 * erase and is reset, every point is marked done and the drag-to-position callback fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MDragForBrushObj : MDragObj
{
	[Header("画笔")]
	public RenderTexturePainter _painterCanvas;
	[Header("笔尖形状")]
	public Texture2D _penTex;
	[Header("原图")]
	public string _sourcePath;
    [Header("掉渣粒子")]
    public ParticleSystem _particle;

    [Header("涂抹点")]
	public Transform[] _points;
	/// <summary>
	/// Full width and height of each point's rectangle, matched by index with _points; the test
	/// uses half of each, centred on the point.
	/// </summary>
	[Header("涂抹点有效区域")]
	public Vector2[] _diss;
	bool[] _isTouchedPoint;
	int _touchedPointCount;
	[Header("笔尖大小")]
	public float _penScale = 5;

	public override void init()
	{
		initPen();
	}

	/// <summary>
	/// Returns the first point not yet cleaned, or null once all are cleaned.
	/// </summary>
	protected override Transform getTarget()
	{
		for (int i = 0; i < _points.Length; i++)
		{
			if (!_isTouchedPoint[i])
			{
				return _points[i];
			}
		}
		return null;
	}

	protected override void onFingerDown(Vector2 pos)
	{
		if (_touchedPointCount < _points.Length)
		{
			resetPrompt();
			showPrompt();
			_painterCanvas.Drawing(Camera.main.WorldToScreenPoint(transform.position), null);
            if (_particle)
            {
                _particle.Play();
            }
			doOnClean();
		}
	}

	protected override void onDragMoveed(Vector2 pos)
	{
		if (_touchedPointCount < _points.Length)
		{
			_painterCanvas.Drawing(Camera.main.WorldToScreenPoint(transform.position), null);
            if (_particle)
            {
                _particle.Play();
            }
            doOnClean();
		}
	}

	IEnumerator loadTex()
	{
		WWW www = new WWW(Info._streamPath + _sourcePath);

		yield return www;

		if (www.isDone)
		{
			_painterCanvas.sourceTexture = www.textureNonReadable;
		}
	}

	public void initPen()
	{
		_painterCanvas.brushScale = _penScale;
		_painterCanvas.paintType = RenderTexturePainter.PaintType.Scribble;
		_painterCanvas.penTex = _penTex;
		_painterCanvas.isErase = false;
		// The download finishes in a later frame, so sourceTexture is assigned after Init has
		// already run.
		StartCoroutine(loadTex());
		_painterCanvas.Init();
		_isTouchedPoint = new bool[_points.Length];
	}

	void doOnClean()
	{
		for (int i = 0; i < _points.Length; i++)
		{
			if (!_isTouchedPoint[i])
			{
				Vector2 dis = new Vector2(_points[i].position.x, _points[i].position.y) - new Vector2(transform.position.x, transform.position.y);

				if (Mathf.Abs(dis.x) <= (_diss[i].x / 2) && Mathf.Abs(dis.y) <= (_diss[i].y / 2))
				{
					// Because of the return below, at most one point is cleaned per call.
					hidePrompt();
					_isTouchedPoint[i] = true;
					_touchedPointCount++;
					// With 10 points the threshold is 8; with 4 points it is 3.2, so all 4 are
					// needed.
					if (_touchedPointCount >= _points.Length * 0.8f)
					{
						_painterCanvas.isErase = true;
						_painterCanvas.ResetCanvas();
						// Marking the remaining points done makes later presses and moves stop
						// painting, since both check _touchedPointCount first.
						for (int j = 0; j < _points.Length; j++)
						{
							if (!_isTouchedPoint[j])
							{
								_isTouchedPoint[j] = true;
								_touchedPointCount = _points.Length;
							}
						}
						if (_dragToPosCallfunc != null)
						{
							_dragToPosCallfunc(_toolId);
						}
					}
					return;
				}
			}
		}
	}
}
