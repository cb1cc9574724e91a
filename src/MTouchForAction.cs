/*
 * On each pointer press while _touchEnabled, runs _action and stops the scene's global prompt
 * arrow. If _isMenghei is set, it also runs MSenceManager's _mengheiEnter action. init is a hook
 * for subclasses, called from Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 触摸触发动作
/// </summary>
public class MTouchForAction : MonoBehaviour, IPointerDownHandler {
    public MAction _action;				// 动作
    public bool _touchEnabled = true;	// 触摸是否可用
    public bool _isMenghei = true;		// 是否用蒙黑
    public void OnPointerDown(PointerEventData eventData) {
        if (_touchEnabled) {
			_action.runAction();
            Camera.main.GetComponent<MSenceManager>()._globalPrompt.stopPrompt();
            if (_isMenghei) {
                Camera.main.GetComponent<MSenceManager>()._mengheiEnter.runAction();
            }
        }
    }

	void Start() {
		init();
	}

	protected virtual void init() {
	}
}
