// A stand-in for the Unity engine, not the engine: the scene objects that the scripts in src/ use.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every scene object; once destroyed at the end of a frame it compares equal to null,
    /// as in the engine.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = ReferenceEquals(a, null) || a.destroyed;
            bool bGone = ReferenceEquals(b, null) || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal virtual GameObject holder()
        {
            return ((Component)this).gameObject;
        }

        /// <summary>
        /// Copies the whole hierarchy with every component and its field values into the scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original.holder();
            GameObject copy = source.copy();
            StandInHost.awake(copy);
            if (original is GameObject)
            {
                return (T)(Object)copy;
            }
            return (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            copy.holder().transform.position = position;
            copy.holder().transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame; a Transform alone is not destroyed, as in the engine.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject target && !target.doomed)
            {
                StandInHost.doom(target);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Every component of type T in the scene, in creation order; prefabs are not in the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject item in StandInHost.scene)
            {
                foreach (Component component in item.components)
                {
                    if (component is T match)
                    {
                        found.Add(match);
                    }
                }
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool inScene = true;
        internal bool doomed;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)attach(new Transform());
            StandInHost.scene.Add(this);
        }

        internal override GameObject holder()
        {
            return this;
        }

        internal Component attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)attach(new T());
            if (inScene && component is MonoBehaviour behaviour)
            {
                StandInHost.call(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return null;
        }

        /// <summary>
        /// The field values are copied as they are; a copy of a button gets its own click event.
        /// </summary>
        internal GameObject copy()
        {
            GameObject copy = new GameObject(name);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            for (int i = 1; i < components.Count; i++)
            {
                copy.attach(components[i].copy());
            }
            foreach (Transform child in transform)
            {
                child.gameObject.copy().transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// This object first, then its children depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).GetComponentInChildren<T>();
            }
            return found;
        }

        internal virtual Component copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Its Awake, Start and Update are found by name and called by the frame loop in StandInHost.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Canvas : Behaviour
    {
    }
}
