// Stand-in for the Unity engine: objects, game objects, components and transforms, as the scripts of src/ use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        public string name;
        internal bool destroyed;

        // a destroyed object compares equal to null, as in Unity
        static bool dead(Object obj) => obj is null || obj.destroyed;
        public static bool operator ==(Object a, Object b) => dead(a) ? dead(b) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        // a deep copy in the scene: the copies' fields that referred into the original's tree refer to the copy
        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<object, object>();
            var copy = original.copy(null, copies);
            copy.name += "(Clone)";
            copy.transform.position = original.transform.position;
            foreach (var component in copies.Values.OfType<Component>().Where(c => c is not Transform))
                component.remap(copies);
            return copy;
        }

        /// <summary>
        /// Destroys at once, so the object compares equal to null right after the call. Unity
        /// delays the destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => obj.destroy();
        internal virtual void destroy() => destroyed = true;
        internal Object clone() => (Object)MemberwiseClone();

        // the live scene's game objects and components
        public static T[] FindObjectsOfType<T>() =>
            GameObject.scene.Cast<object>().Concat(GameObject.scene.SelectMany(g => g.components)).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        // every live game object of the scene, in the order of creation; prefabs are kept out
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => tree().SelectMany(g => g.components.OfType<T>()).ToArray();
        /// <summary>
        /// Matches the whole name among live objects in creation order. Unity also reads a name
        /// containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.name == name);

        // takes this object and its children out of the scene: their scripts do not run and Find does not see them
        public GameObject MakePrefab()
        {
            foreach (var g in tree()) scene.Remove(g);
            return this;
        }

        IEnumerable<GameObject> tree() =>
            new[] { this }.Concat(transform.children.SelectMany(child => child.gameObject.tree()));

        internal GameObject copy(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name);
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.eulerAngles = transform.eulerAngles;
            foreach (var component in components.Where(c => c is not Transform))
            {
                var c = (Component)component.clone();
                c.gameObject = copy;
                if (c is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(c);
                copies[component] = c;
            }
            foreach (Transform child in transform) child.gameObject.copy(copy.transform, copies);
            return copy;
        }

        internal override void destroy()
        {
            if (destroyed) return;
            foreach (Transform child in transform) child.gameObject.destroy();
            transform.parent = null;
            foreach (var component in components) component.destroyed = true;
            destroyed = true;
            scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public override string ToString() => GetType().Name;

        // at the end of each frame: audio and particles advance
        internal virtual void tick() { }

        // after a copy: fields that refer into the original's tree refer to the copy; arrays are copied
        internal virtual void remap(Dictionary<object, object> copies)
        {
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(this, remapped(field.GetValue(this), copies));
        }

        static object remapped(object value, Dictionary<object, object> copies)
        {
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(remapped(copy.GetValue(i), copies), i);
                return copy;
            }
            return value != null && copies.TryGetValue(value, out var mapped) ? mapped : value;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.start_coroutine(this, routine);
        public static void print(object message) => System.Console.WriteLine(message);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parent_field;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = new Vector3(1, 1, 1), eulerAngles;

        // world position = parent's position + local position
        public Vector3 position
        {
            // Only the parents' positions are added. Unlike Unity, their rotation and scale do not
            // move or stretch the child.
            get => parent_field == null ? localPosition : parent_field.position + localPosition;
            set => localPosition = parent_field == null ? value : value - parent_field.position;
        }

        // a new parent keeps the world position
        public Transform parent
        {
            get => parent_field;
            set
            {
                var world = position;
                parent_field?.children.Remove(this);
                parent_field = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// The angles are summed and never wrapped. Unity composes the rotation and reports
        /// eulerAngles within 0 to 360.
        /// </summary>
        public void Rotate(Vector3 eulers) => eulerAngles = eulerAngles + eulers;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
