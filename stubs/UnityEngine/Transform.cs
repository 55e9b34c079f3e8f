// Stand-in for the Unity engine: Transform and RectTransform, the hierarchy and its local/world maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of a GameObject, and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        private Vector3 position0;
        private Quaternion rotation0 = Quaternion.identity;
        private Vector3 scale0 = Vector3.one;

        public bool hasChanged { get; set; } = true;

        public virtual Vector3 localPosition
        {
            get { return position0; }
            set { position0 = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return rotation0; }
            set { rotation0 = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return scale0; }
            set { scale0 = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentT ? parentT.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentT ? parentT.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentT ? parentT.rotation * localRotation : localRotation; }
            set { localRotation = parentT ? Quaternion.Inverse(parentT.rotation) * value : value; }
        }

        public Vector3 lossyScale => parentT ? Scale(parentT.lossyScale, localScale) : localScale;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Moves this object under a new parent, keeping its world placement when asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                localScale = parent ? Scale(s, Inverse(parent.lossyScale)) : s;
            }
            hasChanged = true;
            Refresh();
        }

        /// <summary>
        /// For a transform without a parent this stub always gives 0, unlike Unity, which gives its
        /// position among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentT ? parentT.children.IndexOf(this) : 0;

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent is left where it is in this stub, unlike Unity, which
            // reorders it among the scene's root objects.
            if (parentT)
            {
                parentT.children.Remove(this);
                parentT.children.Insert(Math.Clamp(index, 0, parentT.children.Count), this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>True when this is the given transform or lies below it.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t; t = t.parentT)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * Scale(localScale, point);
            return parentT ? parentT.TransformPoint(point) : point;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            point = parentT ? parentT.InverseTransformPoint(point) : point;
            return Scale(Quaternion.Inverse(localRotation) * (point - localPosition), Inverse(localScale));
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            vector = localRotation * Scale(localScale, vector);
            return parentT ? parentT.TransformVector(vector) : vector;
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            vector = parentT ? parentT.InverseTransformVector(vector) : vector;
            return Scale(Quaternion.Inverse(localRotation) * vector, Inverse(localScale));
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static Vector3 Inverse(Vector3 v) => new Vector3(v.x == 0 ? 0 : 1 / v.x, v.y == 0 ? 0 : 1 / v.y, v.z == 0 ? 0 : 1 / v.z);

        /// <summary>Takes the place of another Transform on the same GameObject.</summary>
        internal void Replace(Transform old)
        {
            parentT = old.parentT;
            children = old.children;
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            foreach (Transform child in children)
            {
                child.parentT = this;
            }
            if (parentT)
            {
                parentT.children[parentT.children.IndexOf(old)] = this;
            }
        }

        /// <summary>Brings the behaviours of this object and its children in line with their active state.</summary>
        internal void Refresh()
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                (c as MonoBehaviour)?.Refresh();
            }
            foreach (Transform child in children.ToArray())
            {
                child.Refresh();
            }
        }
    }

    /// <summary>
    /// A Transform placed in its parent's rectangle by anchors, pivot, size and anchored position.
    /// Nothing lays it out: its rectangle follows from the values set on it.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 anchored;
        private Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return anchored; }
            set { anchored = value; hasChanged = true; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchored.x, anchored.y, localPosition.z); }
            set { anchoredPosition = value; base.localPosition = new Vector3(0, 0, value.z); }
        }

        public Vector2 anchorMin
        {
            get { return min; }
            set { min = value; }
        }

        public Vector2 anchorMax
        {
            get { return max; }
            set { max = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchored - Mul(sizeDelta, pivot); }
            set { Vector2 top = offsetMax; sizeDelta = top - value; anchoredPosition = value + Mul(sizeDelta, pivot); }
        }

        public Vector2 offsetMax
        {
            get { return anchored + Mul(sizeDelta, Vector2.one - pivot); }
            set { Vector2 bottom = offsetMin; sizeDelta = value - bottom; anchoredPosition = bottom + Mul(sizeDelta, pivot); }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Mul(ParentRect.size, max - min) + sizeDelta;
                return new Rect(-Mul(pivot, size), size);
            }
        }

        public override Vector3 localPosition
        {
            get { return (Vector3)(AnchorPoint + anchored) + new Vector3(0, 0, base.localPosition.z); }
            set { anchored = (Vector2)value - AnchorPoint; base.localPosition = new Vector3(0, 0, value.z); }
        }

        /// <summary>Bottom left, top left, top right and bottom right corners in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y));
        }

        private Rect ParentRect => parentT is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        /// <summary>The point between the anchors, taken at the pivot, in the parent's local space.</summary>
        private Vector2 AnchorPoint
        {
            get
            {
                Rect p = ParentRect;
                return new Vector2(p.x, p.y) + Mul(p.size, min + Mul(max - min, pivot));
            }
        }

        private static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    }
}
