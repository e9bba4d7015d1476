// Stand-in for Unity 4's UnityEngine (not the real engine): GameObject, with its components, active flag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        private bool _activeSelf = true;

        // Whether the engine has treated the object as active in the hierarchy (messages sent).
        internal bool activated;
        internal bool dontDestroyOnLoad;

        /// <summary>
        /// The layer and tag are plain public fields in this stub with no checks, so any layer
        /// number and any tag string are accepted; Unity makes them properties that reject a layer
        /// outside 0..31 and throw for a tag that is not defined in the project.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            Init(name, typeof(Transform));
            Engine.OnGameObjectCreated(this);
        }

        public GameObject(string name, params Type[] components)
        {
            Type transformType = typeof(Transform);
            if (components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0)
            {
                transformType = typeof(RectTransform);
            }
            Init(name, transformType);
            Engine.OnGameObjectCreated(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(Transform) && t != typeof(RectTransform))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        // Used by Instantiate: the clone's transform has the original's transform type.
        internal GameObject(string name, Type transformType, bool activeSelf)
        {
            _activeSelf = activeSelf;
            Init(name, transformType);
            Engine.OnGameObjectCreated(this);
        }

        private void Init(string name, Type transformType)
        {
            this.name = name;
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t._gameObject = this;
            _transform = t;
            components.Add(t);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf)
                {
                    return false;
                }
                Transform p = _transform == null ? null : _transform._parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // Calling SetActive on an object already destroyed does nothing in this stub, while
            // Unity throws a MissingReferenceException.
            if (destroyed || _activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        // Unity 4: searches this object and its children depth first, objects active in the
        // hierarchy only unless includeInactive.
        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        private static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (!c.destroyed && c is T)
                {
                    found.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go._transform.children.ToArray())
            {
                if (Collect(child.gameObject, includeInactive, found, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        // Calls the named method on every MonoBehaviour of this object; silent when none has it.
        public void SendMessage(string methodName, object value)
        {
            Engine.SendMessage(this, methodName, value, true);
        }
    }
}
