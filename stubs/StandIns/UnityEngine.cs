// Stand-in for the Unity engine: objects, components, lights and the player loop that runs a frame.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Component> live = new();
        public static T[] FindObjectsOfType<T>()
        {
            return live.OfType<T>().ToArray();
        }
        /// <summary>
        /// Removes a component, or a GameObject with all its components, from the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            live.RemoveAll(c => c == obj || c.gameObject == obj);
        }
        public static implicit operator bool(Object obj) => obj != null;
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Creates the component on this object and calls its Awake, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            live.Add(component);
            MonoBehaviour.Call(component, "Awake");
            return component;
        }
        public T GetComponent<T>()
        {
            return live.OfType<T>().FirstOrDefault(c => (c as Component).gameObject == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        private static readonly HashSet<Component> started = new();
        internal static void Call(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
        /// <summary>
        /// Runs one frame: Start once for each behaviour that has not started yet, then Update for each live one.
        /// </summary>
        public static void RunFrame()
        {
            foreach (var behaviour in FindObjectsOfType<MonoBehaviour>())
            {
                if (started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in FindObjectsOfType<MonoBehaviour>())
            {
                Call(behaviour, "Update");
            }
        }
    }

    public class Light : Component
    {
        public float intensity;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
