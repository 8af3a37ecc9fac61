// Stand-in for the Unity engine: scene objects and their components. Plain: it keeps the tree of
// named game objects with their active flags and components, and renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the object, or the object a component is on, with its components and children.
        /// The copy starts at the scene's top level.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var component = original as Component;
            var copy = (component == null ? (GameObject)(Object)original : component.gameObject).Copy();
            return component == null ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.Destroyed.Add(obj);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This returns nothing in this stub, unlike Unity, where StartCoroutine returns a
        /// Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)EngineLoop.FindMethod(GetType(), methodName).Invoke(this, null));
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        /// <summary>
        /// A new object gets a RectTransform in this stub, unlike Unity, where new GameObject gets
        /// a plain Transform.
        /// </summary>
        public GameObject(string name) : this(name, new Component[] { new RectTransform() })
        {
            transform.SetParent(null);
        }

        private GameObject(string name, IEnumerable<Component> components)
        {
            this.name = name;
            foreach (var component in components)
            {
                Add(component);
            }
            transform = GetComponent<Transform>();
        }

        /// <summary>
        /// The root that holds the scene's top-level objects; it has no parent of its own.
        /// </summary>
        internal static GameObject NewScene() => new GameObject("Scene", new Component[] { new Transform() });

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.ParentOrScene == null || transform.ParentOrScene.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // This only sets the flag in this stub, unlike Unity, where SetActive also calls
            // OnEnable or OnDisable on the object's behaviours.
            activeSelf = value;
        }

        /// <summary>
        /// Finds an active object by name anywhere in the scene.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.Scene.transform.Descendants().Select(t => t.gameObject).FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>
        /// This stub calls no Awake or OnEnable on the new component, unlike Unity, which calls
        /// them at once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeSelf)
            {
                return new T[0];
            }
            return _components.OfType<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        internal IEnumerable<Component> Components => _components;

        internal void Remove(Component component)
        {
            _components.Remove(component);
        }

        internal GameObject Copy()
        {
            var copy = new GameObject(name, _components.Select(c => c.Copy())) { activeSelf = activeSelf };
            copy.transform.SetParent(null);
            foreach (var child in transform.Children)
            {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }

        private Component Add(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }
    }
}
