/*
 * While the pointer is held on this object, Update shifts _scrollView by _speed units per second;
 * releasing the pointer stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollBtn : MonoBehaviour, IPointerDownHandler,IPointerUpHandler {

	public Transform _scrollView;
	public Vector2 _speed;

	private bool _isPressed;
	
	public void setScrollView(Transform scrollView){
		_scrollView = scrollView;
	}

	public void OnPointerDown(PointerEventData eventData){
		_isPressed = true;
	}
	
	public void OnPointerUp(PointerEventData eventData){
		_isPressed = false;
	}

	void Update(){
		if (_isPressed) {
			_scrollView.transform.position += new Vector3(_speed.x,_speed.y,0) * Time.deltaTime;
		}
	}
}
