// A stand-in for the Unity engine, not the engine: the hierarchy and placement of scene objects.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A child's world position and rotation follow its parent's; enumerating gives the children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1.0f, 1.0f, 1.0f);

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation.turn(localPosition); }
            set { localPosition = parent == null ? value : parent.rotation.inverse().turn(value + parent.position.scaled(-1.0f)); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation.then(localRotation); }
            set { localRotation = parent == null ? value : parent.rotation.inverse().then(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// With worldPositionStays the world placement is kept, otherwise the local one.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Turns about z only, the one axis of a 2D game; x and y are ignored.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation.then(Quaternion.aboutZ(zAngle));
        }
    }
}
