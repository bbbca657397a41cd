// A plain stand-in for the Unity engine's objects: GameObjects in a parent/children hierarchy,
// components, MonoBehaviour messages (Awake, OnEnable, OnDisable, Start, Update, OnGUI) and
// coroutines. Only the members that the game calls, plus EngineLoop, which runs the frames that
// the engine would run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// This stub copies only GameObjects, and a component passed as original fails the cast.
        /// Unity's Instantiate also accepts a component and returns the copy's matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = ((GameObject)(Object)original).CloneTree(map);
            // References that point inside the copied tree are pointed at the copies.
            foreach (var component in map.Values.OfType<MonoBehaviour>())
            {
                component.Remap(map);
            }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            return (T)(Object)copy;
        }

        /// <summary>
        /// Unity destroys at the end of the frame and also accepts components. This stub casts to
        /// GameObject and detaches the object at once; the detach runs OnDisable, but OnDestroy is
        /// never sent.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = (GameObject)obj;
            go.destroyed = true;
            go.transform.SetParent(null);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;

        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)Attach((Component)Activator.CreateInstance(transformType));
            roots.Add(this);
            foreach (var type in components.Where(t => t != transformType))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy =>
            active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type));
            Refresh(this);
            return component;
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object, private or public.</summary>
        public void SendMessage(string methodName)
        {
            // A message that no behaviour handles passes silently here, while Unity's SendMessage
            // by default logs an error when it finds no receiver.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName);
            }
        }

        public static GameObject Find(string name) =>
            SelfAndDescendants(roots.ToList()).FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        internal static IEnumerable<GameObject> SelfAndDescendants(IEnumerable<GameObject> tops)
        {
            foreach (var go in tops)
            {
                yield return go;
                foreach (var child in SelfAndDescendants(go.transform.children.Select(c => c.gameObject).ToList()))
                {
                    yield return child;
                }
            }
        }

        /// <summary>Brings the messages of the object and its children in line with whether each is active.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var behaviour in SelfAndDescendants(new[] { go }).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                behaviour.Refresh();
            }
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            // The copy stays inactive until its tree is whole, so no message reaches a half-made copy.
            var copy = new GameObject(name, transform.GetType()) { active = false };
            roots.Remove(copy);
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.position = transform.position;
            if (transform is RectTransform rect) ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            foreach (var component in components.Where(c => c != transform))
            {
                map[component] = copy.Attach(component.CloneFor());
            }
            foreach (var child in transform.children)
            {
                child.gameObject.CloneTree(map).transform.SetParent(copy.transform);
            }
            copy.active = active;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual Component CloneFor() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            else GameObject.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (!gameObject.destroyed) GameObject.roots.Add(gameObject);
            GameObject.Refresh(gameObject);
        }

        /// <summary>Finds a child by name or by a path such as "a/b/c", active or not.</summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var part in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return found;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class MonoBehaviour : Component
    {
        bool awoken, enabledNow;
        internal bool started;

        internal bool isEnabled => enabledNow;

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs the routine; a yielded web request is finished before the routine goes on.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity resumes a coroutine at later frames. This stub runs the whole routine within
            // the call, so yields that are not AsyncOperations go on at once, and nothing else
            // runs meanwhile.
            while (routine.MoveNext())
            {
                (routine.Current as AsyncOperation)?.Wait();
            }
        }

        internal override Component CloneFor()
        {
            // As Unity does, a copy starts from its own field initializers and takes the public fields.
            var copy = (MonoBehaviour)Activator.CreateInstance(GetType());
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                field.SetValue(copy, field.GetValue(this));
            }
            return copy;
        }

        internal void Remap(Dictionary<Object, Object> map)
        {
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(this) is Object value && map.TryGetValue(value, out var copy))
                {
                    field.SetValue(this, copy);
                }
            }
        }

        internal void Refresh()
        {
            if (gameObject.activeInHierarchy && !enabledNow)
            {
                if (!awoken)
                {
                    awoken = true;
                    Call("Awake");
                    if (!gameObject.activeInHierarchy) return;
                }
                enabledNow = true;
                Call("OnEnable");
            }
            else if (!gameObject.activeInHierarchy && enabledNow)
            {
                enabledNow = false;
                Call("OnDisable");
            }
        }

        internal void Call(string methodName)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method == null) continue;
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    // As in Unity, a script's exception is logged and the frame goes on.
                    Console.Error.WriteLine(e.InnerException);
                }
                return;
            }
        }
    }

    public class AsyncOperation
    {
        internal System.Threading.Tasks.Task task;

        internal void Wait() => task.Wait();
    }

    /// <summary>Not a Unity API: the host calls it where the engine would run one frame.</summary>
    public static class EngineLoop
    {
        public static void RunFrame()
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                if (!behaviour.isEnabled || behaviour.started) continue;
                behaviour.started = true;
                behaviour.Call("Start");
            }
            // Unity may call OnGUI several times in one frame, once per GUI event. Here it runs
            // once per RunFrame, after every Update.
            foreach (var message in new[] { "Update", "OnGUI" })
            {
                foreach (var behaviour in ActiveBehaviours().Where(b => b.started))
                {
                    if (behaviour.isEnabled) behaviour.Call(message);
                }
            }
        }

        static List<MonoBehaviour> ActiveBehaviours() =>
            GameObject.SelfAndDescendants(SceneManager.GetActiveScene().GetRootGameObjects())
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.isEnabled).ToList();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() => GameObject.roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
