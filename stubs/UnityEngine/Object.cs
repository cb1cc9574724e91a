// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour): only the members the game's scripts call. Host.cs plays the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string _name = "";
		internal bool _destroyed;

		public string name { get { return getName(); } set { setName(value); } }
		internal virtual string getName() { return _name; }
		internal virtual void setName(string value) { _name = value; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
		public static bool operator ==(Object a, Object b) {
			if (isNull(a) || isNull(b)) {
				return isNull(a) && isNull(b);
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && _destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Gives the bare name, where Unity adds the type, as in "bats (UnityEngine.AudioClip)", so
		/// printed lines such as the Sound trace differ from Unity's.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Host.destroy(obj); }
		public static void DontDestroyOnLoad(Object obj) { Host.keep(obj); }

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject go in Host._objects.ToArray()) {
				if (!go._destroyed && go.activeInHierarchy) {
					T found = go.GetComponent<T>();
					if (found != null) {
						return found;
					}
				}
			}
			return null;
		}

		/// <summary>Copies the object with its children and components; references inside the copy
		/// point into the copy. The copy starts at the scene's root.</summary>
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(source, null, map);
			foreach (var pair in map.ToArray()) {
				if (pair.Key is Component from) {
					copyFields(from, (Component)pair.Value, map);
				}
			}
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			return (T)map[original];
		}

		static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			// The copy keeps the source's name; Unity's Instantiate appends "(Clone)" to the name
			// of the copy it returns.
			GameObject copy = new GameObject(source.name);
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			foreach (Component c in source._components) {
				map[c] = c is RectTransform ? copy.AddComponent(typeof(RectTransform)) : c is Transform ? copy.transform : copy.AddComponent(c.GetType());
			}
			if (parent != null) {
				copy.transform._parent = parent;
				parent._children.Add(copy.transform);
			}
			foreach (Transform child in source.transform._children) {
				cloneTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void copyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
						f.SetValue(to, remap(f.GetValue(from), map));
					}
				}
			}
		}

		static object remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o && map.TryGetValue(o, out Object mapped)) {
				return mapped;
			}
			if (value is Array a && !a.GetType().GetElementType().IsValueType) {
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) {
					copy.SetValue(remap(copy.GetValue(i), map), i);
				}
				return copy;
			}
			// A List field is handed back as is, so original and copy share one list, where
			// Unity's serialization gives the copy its own.
			return value is Array v ? v.Clone() : value;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _kept;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Host._objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public bool activeInHierarchy {
			get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
		}
		/// <summary>
		/// Only sets the flag; Unity also sends OnEnable or OnDisable to the object's behaviours,
		/// which this stub never does.
		/// </summary>
		public void SetActive(bool value) { _activeSelf = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Public array and string fields start empty, as Unity's serialization leaves them.
		/// A RectTransform takes the place of the plain Transform.</summary>
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			for (Type t = type; t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (f.GetValue(c) == null) {
						if (f.FieldType == typeof(string)) {
							f.SetValue(c, "");
						} else if (f.FieldType.IsArray) {
							f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						}
					}
				}
			}
			if (c is RectTransform rect) {
				rect.takeFrom(_transform);
				_components[0] = rect;
				_transform = rect;
			} else {
				_components.Add(c);
			}
			// No Awake or OnEnable is sent on adding, though Unity calls them at once; Host.Frame
			// here sends only Start, Update and OnDestroy.
			if (c is MonoBehaviour b) {
				Host._behaviours.Add(b);
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in _components) {
				if (!c._destroyed && c is T found) {
					return found;
				}
			}
			return default(T);
		}
		public T[] GetComponents<T>() {
			return _components.Where(c => !c._destroyed).OfType<T>().ToArray();
		}
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var found = new List<T>();
			collect(found, includeInactive);
			return found.ToArray();
		}
		void collect<T>(List<T> found, bool includeInactive) {
			if (_destroyed || (!includeInactive && !activeInHierarchy)) {
				return;
			}
			found.AddRange(GetComponents<T>());
			foreach (Transform child in _transform._children) {
				child.gameObject.collect(found, includeInactive);
			}
		}

		/// <summary>
		/// Compares the whole name only; Unity's Find also takes a path such as "parent/child".
		/// </summary>
		public static GameObject Find(string name) {
			return Host._objects.FirstOrDefault(go => !go._destroyed && go.activeInHierarchy && go.name == name);
		}
	}

	public class Component : Object {
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		internal override string getName() { return _gameObject.name; }
		internal override void setName(string value) { _gameObject.name = value; }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		[SerializeField] bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isActiveAndEnabled { get { return _enabled && !_destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.startCoroutine(this, routine); }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
