// Stand-in for Unity's Transform: parent, children and local position, Euler angles and scale; world
// values go through the parents' positions, z rotations and scales.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        Vector3 _localEulerAngles;
        Vector3 _localScale = Vector3.one;

        protected internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Vector3 localEulerAngles {
            get => new Vector3(Wrap(_localEulerAngles.x), Wrap(_localEulerAngles.y), Wrap(_localEulerAngles.z));
            set => _localEulerAngles = value;
        }

        public Vector3 eulerAngles {
            get {
                Vector3 e = localEulerAngles;
                // Only z adds up through the parents, and x and y stay local; Unity's world angles
                // compose the whole rotation.
                return _parent == null ? e : new Vector3(e.x, e.y, Wrap(e.z + _parent.eulerAngles.z));
            }
            set => localEulerAngles = _parent == null ? value : new Vector3(value.x, value.y, value.z - _parent.eulerAngles.z);
        }

        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }

        public Vector3 position {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 point) {
            // Only the z angle rotates the point, as in a flat 2D plane. Unity applies the full 3D
            // rotation, so a point under an x or y rotation lands elsewhere here.
            Vector3 p = _localPosition + Rotate(Vector3.Scale(_localScale, point), _localEulerAngles.z);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 p = Rotate((_parent == null ? point : _parent.InverseTransformPoint(point)) - _localPosition, -_localEulerAngles.z);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }

        static Vector3 Rotate(Vector3 v, float degrees) {
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        static float Wrap(float degrees) {
            float d = degrees % 360f;
            return d < 0f ? d + 360f : d;
        }

        // A zero scale has no inverse; it maps to 0 instead of NaN.
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform p, bool worldPositionStays = true) {
            if (p == _parent) return;
            Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
            if (worldPositionStays) {
                position = pos;
                eulerAngles = euler;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Host.ActivationChanged(gameObject, was);
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// A root answers 0 here, where Unity gives its index among the scene's root objects.
        /// SetSiblingIndex on a root likewise changes nothing here, though Unity reorders the
        /// scene's roots.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index) {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(index, 0, _parent._children.Count), this);
        }

        // Over a copy, so the loop may reparent or destroy children.
        public IEnumerator GetEnumerator() => new List<Transform>(_children).GetEnumerator();

        internal virtual void CopyLocal(Transform t) {
            _localPosition = t._localPosition;
            _localEulerAngles = t._localEulerAngles;
            _localScale = t._localScale;
        }

        // Takes the place of t (used when a RectTransform replaces a plain Transform).
        internal void Replace(Transform t) {
            CopyLocal(t);
            _parent = t._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(t)] = this;
            _children = t._children;
            foreach (Transform child in _children) child._parent = this;
        }
    }
}
