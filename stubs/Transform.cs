// Stand-in for Unity's API, not the engine: the transform hierarchy and its local and world poses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A direct child by name, inactive ones included.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Moves under the new parent and keeps the world pose.
        /// </summary>
        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Link(p);
            position = pos;
            rotation = rot;
            localScale = p == null ? scale : Divide(scale, p.lossyScale);
        }

        internal void Link(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToList())
            {
                child.SetParent(null);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parent == null ? local : parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                System.Numerics.Matrix4x4.Invert(localToWorldMatrix.m, out var inverse);
                return new Matrix4x4(inverse);
            }
        }

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = parent == null ? value : Divide(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public class RectTransform : Transform
    {
        internal RectTransform()
        {
        }
    }
}
