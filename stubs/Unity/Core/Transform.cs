// Stand-in for the Unity engine's Transform and RectTransform: a position, rotation and scale in a hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;
        Vector3 localPos, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        internal void CopyFrom(Transform o)
        {
            localPos = o.localPos; localRot = o.localRot; localScl = o.localScl;
            parentTr = o.parentTr;
            if (parentTr != null) parentTr.children[parentTr.children.IndexOf(o)] = this;
            children.AddRange(o.children);
            foreach (var c in children) c.parentTr = this;
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentTr == null ? localPos : parentTr.TransformPoint(localPos);
            set => localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTr == null ? localRot : parentTr.rotation * localRot;
            set => localRot = (parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void GetPositionAndRotation(out Vector3 p, out Quaternion r) { p = position; r = rotation; }
        public void SetLocalPositionAndRotation(Vector3 p, Quaternion r) { localPos = p; localRotation = r; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTr == null ? local : parentTr.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTr == null ? p : parentTr.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(t) : t;

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool before = go.activeInHierarchy;
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.ActivationChanged(go, before);
        }
        public Transform root => parentTr == null ? this : parentTr.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root Transform always reports 0 here, while Unity gives its index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => parentTr == null ? 0 : parentTr.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is in this stub; Unity moves it among the scene's
            // root objects.
            if (parentTr == null) return;
            parentTr.children.Remove(this);
            parentTr.children.Insert(Mathf.Clamp(index, 0, parentTr.children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Anchors and pivot are ignored: anchoredPosition is simply localPosition here, while in
        /// Unity it is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The rect is built from sizeDelta and pivot alone; in Unity sizeDelta is added to the
        /// span between the anchors, so the two agree only when anchorMin equals anchorMax. For
        /// example, the default pivot and a 100 by 100 size give (-50, -50, 100, 100).
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
