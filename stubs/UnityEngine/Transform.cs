// Stand-in for Unity's Transform and RectTransform: a parent/child tree of local position,
// rotation and scale, with world values worked out through the parents.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// lossyScale multiplies the parents' scales axis by axis and ignores their rotation, unlike
	/// Unity, whose lossyScale also reflects a rotated parent under non-uniform scale.
	/// </summary>
	public class Transform : Component {
		[SerializeField] internal Vector3 _localPosition;
		[SerializeField] internal Quaternion _localRotation = Quaternion.identity;
		[SerializeField] internal Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 TransformPoint(Vector3 point) {
			Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 v = Quaternion.Inverse(_localRotation) * ((_parent == null ? point : _parent.InverseTransformPoint(point)) - _localPosition);
			return new Vector3(divide(v.x, _localScale.x), divide(v.y, _localScale.y), divide(v.z, _localScale.z));
		}
		static float divide(float a, float b) { return b == 0 ? 0 : a / b; }

		public void Rotate(Vector3 eulers) { _localRotation = _localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }

		/// <summary>Keeps the world position, rotation and scale.</summary>
		public void SetParent(Transform newParent) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (_parent != null) {
				_parent._children.Remove(this);
			}
			_parent = newParent;
			if (newParent != null) {
				newParent._children.Add(this);
				Vector3 p = newParent.lossyScale;
				// Keeping world scale by an axis-by-axis division likewise ignores the new
				// parent's rotation, unlike Unity's SetParent, which keeps the scale through the
				// full parent transform.
				scale = new Vector3(divide(scale.x, p.x), divide(scale.y, p.y), divide(scale.z, p.z));
			}
			_localScale = scale;
			rotation = rot;
			position = pos;
		}

		public void DetachChildren() {
			foreach (Transform child in _children.ToArray()) {
				child.SetParent(null);
			}
		}

		public Transform Find(string path) {
			Transform node = this;
			foreach (string part in path.Split('/')) {
				node = node._children.Find(c => !c._destroyed && c.name == part);
				if (node == null) {
					return null;
				}
			}
			return node;
		}

		internal void takeFrom(Transform old) {
			_localPosition = old._localPosition;
			_localRotation = old._localRotation;
			_localScale = old._localScale;
			_parent = old._parent;
			_children = old._children;
			if (_parent != null) {
				_parent._children[_parent._children.IndexOf(old)] = this;
			}
			foreach (Transform child in _children) {
				child._parent = this;
			}
		}
	}

	public class RectTransform : Transform {
		[SerializeField] Vector2 _sizeDelta;
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
	}
}
