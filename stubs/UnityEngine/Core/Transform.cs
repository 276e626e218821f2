// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local/world TRS, plain UI rects).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = Vector3.zero;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        protected internal Transform()
        {
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }

        /// <summary>A direct child by name, or a path of names below this transform ("A/B").</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent)
            {
                return;
            }
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            Vector3 scale = lossyScale;
            bool wasActive = _gameObject.activeInHierarchy;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                EngineHost.RemoveRoot(_gameObject);
            }
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                // A child takes its new parent's scene membership.
                _gameObject._dontDestroyOnLoad = false;
            }
            else
            {
                EngineHost.AddRoot(_gameObject);
            }
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            EngineHost.ActivationChanged(_gameObject, wasActive);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public void DetachChildren()
        {
            foreach (Transform child in _children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public int GetSiblingIndex()
        {
            // A root transform always reports 0 here, unlike Unity, which gives its index among
            // the scene's root objects.
            return _parent != null ? _parent._children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            // Root transforms are left in place here, unlike Unity, which reorders them among the
            // scene's root objects.
            if (_parent == null)
            {
                return;
            }
            List<Transform> siblings = _parent._children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition; }
            set { _localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return _parent != null ? _parent.rotation * _localRotation : _localRotation; }
            set { _localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale; }
        }

        public Vector3 right
        {
            get { return rotation * new Vector3(1f, 0f, 0f); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = _localRotation * Vector3.Scale(_localScale, point) + _localPosition;
            return _parent != null ? _parent.TransformPoint(local) : local;
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = _parent != null ? _parent.InverseTransformPoint(point) : point;
            Vector3 unrotated = Quaternion.Inverse(_localRotation) * (local - _localPosition);
            return new Vector3(Div(unrotated.x, _localScale.x), Div(unrotated.y, _localScale.y), Div(unrotated.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(Vector3 eulers)
        {
            _localRotation = _localRotation * Quaternion.Euler(eulers);
        }

        /// <summary>Turns by angle degrees about a local axis.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            Vector3 n = axis / axis.magnitude;
            float half = angle * Mathf.Deg2Rad * 0.5f, sin = (float)System.Math.Sin(half);
            _localRotation = _localRotation * new Quaternion(n.x * sin, n.y * sin, n.z * sin, (float)System.Math.Cos(half));
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }
    }

    /// <summary>
    /// A UI rect. Plain: the anchored position is the local position's x/y (as with centred anchors);
    /// the rect's size follows the anchors within the parent rect plus sizeDelta.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(_localPosition.x, _localPosition.y); }
            set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = _parent as RectTransform;
                return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize;
                Vector2 size = new Vector2(
                    parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x,
                    parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize;
            if (axis == Axis.Horizontal)
            {
                sizeDelta = new Vector2(size - parentSize.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
            }
            else
            {
                sizeDelta = new Vector2(sizeDelta.x, size - parentSize.y * (anchorMax.y - anchorMin.y));
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal void CopyFrom(Transform t)
        {
            _localPosition = t._localPosition;
            _localRotation = t._localRotation;
            _localScale = t._localScale;
            RectTransform r = t as RectTransform;
            if (r != null)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
            }
        }
    }
}
