// Stand-in for UnityEngine's Transform and RectTransform: not the engine; only what this game calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform up;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // World position here is the parent position plus the local position, ignoring parent
            // rotation and scale, and rotation is just the local rotation.
            get => up is null ? localPosition : up.position + localPosition;
            set => localPosition = up is null ? value : value - up.position;
        }

        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public Transform parent
        {
            get => up;
            set => SetParent(value);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var w = position;
            up?.children.Remove(this);
            up = p;
            p?.children.Add(this);
            if (worldPositionStays) position = w;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
