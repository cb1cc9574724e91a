/*
 * Detects a drag that passes over a target without moving the object itself. On each drag event
 * the pointer's screen position is converted to world space and compared with _target. Inside the
 * target, _dragCallfunc fires and dragging is disabled until resetEnable is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MDragNoMove : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public delegate void FixedCallfunc();
	bool _isDraged;
	bool _isCanDrag = true;
	public FixedCallfunc _dragCallfunc;
	public Transform _target;
	public Vector2 _targetSize;
	public void OnPointerDown(PointerEventData eventData)
	{
		if (_isCanDrag)
		{
			_isDraged = true;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (_isCanDrag)
		{
			if (_isDraged)
			{
				Vector2 globelPos = Camera.main.ScreenToWorldPoint(eventData.position);

				// Unlike the other drag classes, _targetSize acts as a half-width here: a size of
				// (1,1) accepts a pointer less than 1 unit away on each axis.
				if (Mathf.Abs(globelPos.x - _target.position.x) < _targetSize.x)
				{
					if (Mathf.Abs(globelPos.y - _target.position.y) < _targetSize.y)
					{
						_dragCallfunc();
						resetDisenable();
					}
				}
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_isDraged = true;
	}

	public void resetDisenable()
	{
		_isCanDrag = false;
		_isDraged = false;
	}

	public void resetEnable()
	{
		_isCanDrag = true;
		_isDraged = false;
	}
}
