/*
 * On each press, darkens the Image to half grey and calls _touchCallfunc. After 0.5 seconds, a
 * self-destroying delay action sets the same grey with zero alpha. Pointer up does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 触摸触发动作
/// </summary>
public class MTouchPurchse : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private Image _image;
    public TouchCallfunc _touchCallfunc;
    void Start() {
        _image = GetComponent<Image>();
    }
    public void OnPointerDown(PointerEventData eventData) {
        _image.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        _touchCallfunc();
        // Each press adds its own delay component, so overlapping presses each change the colour
        // on their own timer.
        MDelayAction delayAciotn = gameObject.AddComponent<MDelayAction>();
        delayAciotn._duringTime = 0.5f;
        delayAciotn._overCallFunc = () => {
            _image.color = new Color(0.5f, 0.5f, 0.5f, 0);
        };
        delayAciotn.setAutoDestory(true);
        delayAciotn.runAction();
    }

    public void OnPointerUp(PointerEventData eventData) {
    }

    public delegate void TouchCallfunc();
}
