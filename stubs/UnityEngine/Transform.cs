// Stand-in for Unity (UnityEngine): Transform and RectTransform - parent, children, Find by path,
// sibling order and local/world position, rotation and scale; see README.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        Quaternion localRotationValue = Quaternion.identity;

        /// <summary>Kept normalized, as Unity keeps it: a quaternion of no length becomes the identity.</summary>
        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set
            {
                float length = (float)System.Math.Sqrt(value.x * value.x + value.y * value.y + value.z * value.z + value.w * value.w);
                localRotationValue = length < 1e-6f ? Quaternion.identity : new Quaternion(value.x / length, value.y / length, value.z / length, value.w / length);
            }
        }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here; Unity
            // throws a UnityException ("Transform child out of bounds").
            return children[index];
        }

        /// <summary>The descendant at a path of child names, "a" or "a/b/c" (inactive ones too), or null.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Moves this under p (null: a scene root) as its last child; worldPositionStays keeps the
        /// world position, rotation and scale, otherwise the local ones are kept.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Detach();
            Attach(p, -1);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            if (was != gameObject.activeInHierarchy)
            {
                gameObject.Activated(!was);
            }
        }

        internal void Attach(Transform p, int index)
        {
            parentValue = p;
            List<Transform> list = p == null ? UnityHost.rootTransforms : p.children;
            list.Insert(index < 0 ? list.Count : index, this);
        }

        internal void Detach()
        {
            (parentValue == null ? UnityHost.rootTransforms : parentValue.children).Remove(this);
            parentValue = null;
        }

        public void SetAsFirstSibling()
        {
            Transform p = parentValue;
            Detach();
            Attach(p, 0);
        }

        public void SetAsLastSibling()
        {
            Transform p = parentValue;
            Detach();
            Attach(p, -1);
        }

        public Vector3 lossyScale
        {
            // Parent and local scales are multiplied axis by axis, ignoring rotation; Unity
            // derives lossyScale from the world matrix, so under a rotated, unevenly scaled parent
            // the two give different values.
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentValue == null ? v : parentValue.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        /// <summary>Turns the forward (z) axis toward the point, with y kept up.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            Transform t = (Transform)copy;
            t.localPosition = localPosition;
            t.localRotation = localRotation;
            t.localScale = localScale;
        }
    }

    /// <summary>A UI transform. anchoredPosition is the local position's x and y (no parent rectangle
    /// layout is run); offsetMin/offsetMax follow from it, sizeDelta and pivot as in Unity.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        /// <summary>The rectangle around the pivot: sizeDelta plus the anchors' share of the parent's size.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                RectTransform p = parent as RectTransform;
                if (p != null)
                {
                    Rect pr = p.rect;
                    size += Vector2.Scale(new Vector2(pr.width, pr.height), anchorMax - anchorMin);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            base.CopyTo(copy, map);
            RectTransform r = (RectTransform)copy;
            r.anchorMin = anchorMin;
            r.anchorMax = anchorMax;
            r.pivot = pivot;
            r.sizeDelta = sizeDelta;
        }
    }
}
