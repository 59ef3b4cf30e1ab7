// Stand-in for the Unity engine: objects, components, coroutines on a clock the host moves, Addressables and the server flag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static readonly List<GameObject> sceneObjects = new();
        /// <summary>
        /// This tests only for null, unlike Unity, where a destroyed object also counts as false.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;
        public static T FindObjectOfType<T>() where T : Object => sceneObjects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c);

        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject();
            sceneObjects.Add(copy);
            // This makes fresh components with default fields and runs Awake, then Start, at once,
            // unlike Unity, which copies the original's field values and calls Start later, before
            // the object's first frame.
            foreach (var c in original.components) copy.Add((Component)Activator.CreateInstance(c.GetType()));
            foreach (var c in copy.components.ToList()) c.Call("Start");
            return copy;
        }
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            c.Call("Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Time.Resume(routine);
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        static float time;
        static readonly List<(float due, IEnumerator routine)> waiting = new();

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext()) waiting.Add((time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), routine));
        }

        public static void Advance(float seconds)
        {
            time += seconds;
            foreach (var w in waiting.Where(w => w.due <= time).ToList())
            {
                waiting.Remove(w);
                Resume(w.routine);
            }
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
}

namespace UnityEngine.AddressableAssets
{
    public class AsyncOperationHandle<T>
    {
        public T Result;
        public event Action<AsyncOperationHandle<T>> Completed { add => value(this); remove { } }
    }

    public static class Addressables
    {
        public static readonly Dictionary<string, object> assets = new();
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(string key) => new() { Result = assets.GetValueOrDefault(key) is T t ? t : default };
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;
    }
}
