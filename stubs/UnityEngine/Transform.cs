// Stand-in for the game engine (UnityEngine): the transform hierarchy with local and world poses.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentRef;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        internal Vector3 lossyScale => parentRef is null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl);

        public Vector3 position
        {
            get => parentRef is null ? localPos : parentRef.TransformPoint(localPos);
            set => localPos = parentRef is null ? value : parentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentRef is null ? localRot : parentRef.rotation * localRot;
            set => localRotation = parentRef is null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Unity uses the full matrix chain. This stub scales the point by the combined scale per
        /// axis and then rotates it, so the result can differ under non-uniform scale with rotated
        /// parents.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
        }
        internal Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 l = Quaternion.Inverse(rotation) * v, s = lossyScale;
            return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public Transform parent
        {
            get => parentRef;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentRef)) return;
            Vector3 pos = position, scl = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentRef?.children.Remove(this);
            parentRef = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            if (p != null) gameObject.isPrefab = p.gameObject.isPrefab;
            Engine.HierarchyChanged(gameObject, wasActive);
        }

        public Transform root => parentRef is null ? this : parentRef.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>A child by name, or a path of names separated by '/'; inactive children too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void Rotate(Vector3 euler) => localRotation = localRot * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRotation = localRot * Quaternion.AngleAxis(angle, axis);

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Unlike Unity, where anchoredPosition is measured from the anchors, this stub reads and
        /// writes the x and y of localPosition directly and leaves z as it was.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
