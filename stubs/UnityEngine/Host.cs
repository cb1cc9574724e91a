// Stand-in for the Unity engine's player loop, event system and scene loading: the host (a test
// or example/) builds a scene's objects, then calls Frame once a frame and delivers input here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Host {
		internal static List<GameObject> _objects = new List<GameObject>();
		internal static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static List<Object> _dying = new List<Object>();
		static List<Routine> _routines = new List<Routine>();
		static List<Action> _answers = new List<Action>();
		internal static List<AsyncOperation> _loads = new List<AsyncOperation>();
		internal static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		static GameObject _pressed;
		static int _frame;

		/// <summary>The scene the game asked for last; the host builds it.</summary>
		public static string scene;
		/// <summary>Where what the engine and the SDK print goes.</summary>
		public static Action<string> trace = Console.WriteLine;
		public static string streamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets") + "/";

		internal static void print(string text) {
			if (trace != null) {
				trace(text);
			}
		}

		/// <summary>One frame of dt seconds: Start, Update, coroutines, scene activation, then the
		/// objects destroyed during the frame go, with OnDestroy sent to their behaviours.</summary>
		public static void Frame(float dt) {
			_frame++;
			Time.deltaTime = dt;
			Time.time += dt;
			Action[] answers = _answers.ToArray();
			_answers.Clear();
			foreach (Action answer in answers) {
				answer();
			}
			for (int i = 0; i < _behaviours.Count; i++) {
				MonoBehaviour b = _behaviours[i];
				if (!b._started && b.isActiveAndEnabled) {
					b._started = true;
					call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in _behaviours.ToArray()) {
				if (b._started && b.isActiveAndEnabled) {
					call(b, "Update");
				}
			}
			foreach (Routine r in _routines.ToArray()) {
				if (r.frame < _frame) {
					r.step();
				}
			}
			foreach (AsyncOperation op in _loads.ToArray()) {
				if (op.allowSceneActivation) {
					_loads.Remove(op);
					op.progress = 1;
					op.isDone = true;
					loadScene(op.sceneName);
				}
			}
			_keys.Clear();
			foreach (Object o in _dying.ToArray()) {
				remove(o);
			}
			_dying.Clear();
		}

		/// <summary>Runs frames of dt seconds until the given time has passed.</summary>
		public static void Run(float seconds, float dt = 1 / 60f) {
			for (float t = 0; t < seconds - 1e-4f; t += dt) {
				Frame(dt);
			}
		}

		/// <summary>Clears the scene, the stored preferences and the clock.</summary>
		public static void Clear() {
			foreach (GameObject go in _objects.ToArray()) {
				remove(go);
			}
			_objects.Clear();
			_behaviours.Clear();
			_dying.Clear();
			_routines.Clear();
			_answers.Clear();
			_loads.Clear();
			_keys.Clear();
			_pressed = null;
			scene = null;
			Time.time = 0;
			Time.deltaTime = 0;
			PlayerPrefs._values.Clear();
			Random._random = new System.Random(0);
		}

		static Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls the most derived declaration of a message, whatever its access; an
		/// exception is logged and the frame goes on, as in Unity.</summary>
		internal static void call(object target, string message, params object[] args) {
			Type type = target.GetType();
			if (!_methods.TryGetValue((type, message), out MethodInfo method)) {
				for (Type t = type; t != null && method == null; t = t.BaseType) {
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
				}
				_methods[(type, message)] = method;
			}
			if (method != null) {
				try {
					method.Invoke(target, args);
				} catch (TargetInvocationException e) {
					print("Exception: " + e.InnerException);
				}
			}
		}

		/// <summary>A native plugin's answer: it reaches the game at the start of the next frame.</summary>
		internal static void answerLater(Action answer) { _answers.Add(answer); }

		internal static void destroy(Object obj) {
			if (obj != null && !_dying.Contains(obj)) {
				_dying.Add(obj);
			}
		}

		static void remove(Object obj) {
			if (obj is GameObject go) {
				foreach (Transform child in go.transform._children.ToArray()) {
					remove(child.gameObject);
				}
				foreach (Component c in go._components) {
					if (c is MonoBehaviour && !c._destroyed) {
						call(c, "OnDestroy");
					}
					c._destroyed = true;
				}
				if (go.transform._parent != null) {
					go.transform._parent._children.Remove(go.transform);
				}
				_objects.Remove(go);
			} else if (obj is Component c) {
				if (c is MonoBehaviour && !c._destroyed) {
					call(c, "OnDestroy");
				}
				c.gameObject._components.Remove(c);
			}
			obj._destroyed = true;
			if (obj is MonoBehaviour || obj is GameObject) {
				_behaviours.RemoveAll(b => b._destroyed);
				_routines.RemoveAll(r => r.owner._destroyed);
			}
		}

		internal static void keep(Object obj) {
			GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
			go.transform.root.gameObject._kept = true;
		}

		/// <summary>Records the request and destroys the scene's objects, all but those kept.</summary>
		internal static void loadScene(string name) {
			print("Load scene " + name);
			scene = name;
			foreach (GameObject go in _objects.ToArray()) {
				if (go.transform._parent == null && !go._kept) {
					destroy(go);
				}
			}
		}

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Routine r = new Routine { owner = owner, frame = _frame };
			r.stack.Push(routine);
			r.advance();
			if (!r.done) {
				_routines.Add(r);
			}
			return r.handle;
		}

		class Routine {
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float until;
			public int frame;
			public bool done;
			public Coroutine handle = new Coroutine();

			public void step() {
				if (!owner || !owner.gameObject.activeInHierarchy) {
					_routines.Remove(this);
					return;
				}
				if (wait is WaitForSeconds && Time.time < until - 1e-4f || wait is AsyncOperation op && !op.isDone
					|| wait is Coroutine c && !c.done) {
					return;
				}
				frame = _frame;
				advance();
				if (done) {
					_routines.Remove(this);
				}
			}

			public void advance() {
				while (stack.Count > 0) {
					IEnumerator top = stack.Peek();
					if (!top.MoveNext()) {
						stack.Pop();
						continue;
					}
					wait = top.Current;
					if (wait is IEnumerator nested) {
						stack.Push(nested);
						continue;
					}
					if (wait is WaitForSeconds w) {
						until = Time.time + w.seconds;
					}
					return;
				}
				done = handle.done = true;
			}
		}

		/// <summary>A key pressed during the coming frame.</summary>
		public static void PressKey(KeyCode key) { _keys.Add(key); }

		static void send<T>(GameObject go, Action<T> handler) {
			if (go == null || !go.activeInHierarchy) {
				return;
			}
			foreach (T target in go.GetComponents<T>()) {
				if (!(target is Behaviour b) || b.isActiveAndEnabled) {
					handler(target);
				}
			}
		}

		static PointerEventData pointer(Vector2 position) { return new PointerEventData(null) { position = position }; }

		/// <summary>The finger goes down on an object at a screen position.</summary>
		public static void Press(GameObject target, Vector2 position) {
			_pressed = target;
			send<IPointerDownHandler>(target, h => h.OnPointerDown(pointer(position)));
		}
		public static void Press(Component target) { Press(target.gameObject, target.transform.position); }

		/// <summary>The pressed finger moves to a screen position.</summary>
		public static void Drag(Vector2 position) {
			send<IDragHandler>(_pressed, h => h.OnDrag(pointer(position)));
		}

		/// <summary>The finger comes up; over the pressed object that is a click.</summary>
		public static void Release(Vector2 position, bool click = false) {
			GameObject target = _pressed;
			_pressed = null;
			send<IPointerUpHandler>(target, h => h.OnPointerUp(pointer(position)));
			if (click) {
				send<Button>(target, b => b.onClick.Invoke());
			}
		}

		/// <summary>A tap: down and up on the object where it stands.</summary>
		public static void Click(Component target) {
			Press(target);
			Release(target.transform.position, true);
		}
	}
}
