// Stand-in for Unity's UI, event and scene-management namespaces: buttons with their click events,
// the pointer handler interfaces the event system calls, and scene loads handed to Host.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() {
			foreach (UnityAction call in _listeners.ToArray()) {
				call();
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour {
		protected virtual void Start() { }
	}

	public class EventSystem : UIBehaviour { }

	public class PointerEventData {
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI {
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour {
		public Color color = Color.white;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Button : UIBehaviour {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class ScrollRect : UIBehaviour {
		public RectTransform content;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>Loaded at once; the host switches to it at the end of the frame that allows it.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			AsyncOperation op = new AsyncOperation { sceneName = sceneName, progress = 0.9f };
			Host._loads.Add(op);
			return op;
		}
	}
}
