// Stand-in for UnityEngine.Transform and RectTransform: hierarchy with local and world position/rotation/scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return _children.Count; } }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasLive = gameObject.IsLive;
            int sceneBefore = gameObject.Root._scene;
            if (_parent != null) _parent._children.Remove(this);
            _parent = newParent;
            if (_parent != null) _parent._children.Add(this);
            else gameObject._scene = sceneBefore;
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasLive != gameObject.IsLive) Engine.RefreshHierarchy(gameObject);
        }
        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Transform GetChild(int index) { return _children[index]; }
        /// <summary>
        /// A root transform always gives 0 here; Unity returns the root's position among the root
        /// objects of its scene.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }
        public bool IsChildOf(Transform parent) { for (Transform t = this; t != null; t = t._parent) if (t == parent) return true; return false; }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur._children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = _parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(_localRotation) * (local - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(Vector3 translation, Transform relativeTo) { position += relativeTo == null ? translation : relativeTo.TransformDirection(translation); }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = rotation * (Quaternion.Inverse(rotation) * q * rotation);
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// In this stub this is simply localPosition. Unity measures it from the anchor reference
        /// point, so the two agree only when the anchors sit at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        /// <summary>
        /// The size is taken from sizeDelta alone, so the anchors are ignored. In Unity the size is
        /// sizeDelta plus the parent's size times (anchorMax - anchorMin). The results differ for
        /// stretched anchors, for example anchorMin (0,0) and anchorMax (1,1) under a 200 by 100
        /// parent.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // The size is written straight into sizeDelta. Unity subtracts the parent's size times
            // the anchor spread first, so the two give the same result only when anchorMin equals
            // anchorMax on that axis.
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
