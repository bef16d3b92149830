// A stand-in for the Unity engine, not the engine. This class is the stand-in's own host, not an
// engine API: it registers scene builders, marks prefabs, seeds Random and runs frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandInHost
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static KeyCode[] keysDown = new KeyCode[0];
        internal static string sceneToLoad;
        private static List<GameObject> toDestroy = new List<GameObject>();
        private static Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>
        /// The builder makes the scene's objects when SceneManager.LoadScene names it.
        /// </summary>
        public static void RegisterScene(string name, Action builder)
        {
            builders[name] = builder;
        }

        /// <summary>
        /// Takes the object and its children out of the scene, to be only copied: no Awake, Start or
        /// Update, and FindObjectOfType never finds it.
        /// </summary>
        public static GameObject Prefab(GameObject root)
        {
            scene.Remove(root);
            root.inScene = false;
            foreach (Transform child in root.transform)
            {
                Prefab(child.gameObject);
            }
            return root;
        }

        public static void Seed(int seed)
        {
            Random.source = new System.Random(seed);
        }

        /// <summary>
        /// One frame: Start on each enabled behaviour not yet started, Update on each enabled one,
        /// then the frame's destroys and scene load. The keys are down in this frame only.
        /// </summary>
        public static void Frame(float step, params KeyCode[] keys)
        {
            keysDown = keys;
            Time.deltaTime = step;
            Time.clock += step;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.enabled && !behaviour.started && !behaviour.gameObject.doomed)
                {
                    behaviour.started = true;
                    call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.enabled && behaviour.started && !behaviour.gameObject.doomed)
                {
                    call(behaviour, "Update");
                }
            }
            keysDown = new KeyCode[0];
            foreach (GameObject item in toDestroy)
            {
                if (item.transform.parent != null)
                {
                    item.transform.parent.children.Remove(item.transform);
                }
                end(item);
            }
            toDestroy.Clear();
            if (sceneToLoad != null)
            {
                foreach (GameObject item in scene.ToArray())
                {
                    end(item);
                }
                builders[sceneToLoad]();
                sceneToLoad = null;
            }
        }

        internal static void doom(GameObject target)
        {
            toDestroy.Add(target);
            mark(target);
        }

        /// <summary>
        /// A doomed object and its children get no more Start or Update.
        /// </summary>
        private static void mark(GameObject item)
        {
            item.doomed = true;
            foreach (Transform child in item.transform)
            {
                mark(child.gameObject);
            }
        }

        private static void end(GameObject item)
        {
            item.destroyed = true;
            scene.Remove(item);
            foreach (Component component in item.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in item.transform)
            {
                end(child.gameObject);
            }
        }

        internal static void awake(GameObject root)
        {
            foreach (Component component in root.components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    call(behaviour, "Awake");
                }
            }
            foreach (Transform child in root.transform)
            {
                awake(child.gameObject);
            }
        }

        internal static void call(MonoBehaviour behaviour, string method)
        {
            MethodInfo found = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (found != null)
            {
                found.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }
}
