// Stand-in for Unity 4's UnityEngine (not the real engine): Component and Behaviour, with the copy hook Instantiate uses.
using System;

namespace UnityEngine
{
    // Cloning (Object.Instantiate): every component of the cloned hierarchy is created anew and then
    // CopyFrom(source, remap) is called on the clone. The default implementation:
    //  - built-in components (types declared in this UnityEngine assembly, e.g. colliders,
    //    SpriteRenderer, AudioSource, Camera, Image): copies every public instance field and every
    //    public instance property with a public getter and setter, declared in the component's own
    //    type and its bases below Component/Behaviour/MonoBehaviour (Behaviour.enabled is copied
    //    separately), passing Object references through remap;
    //  - game scripts (MonoBehaviours outside this assembly): copies the serialized fields as Unity
    //    does (public non-readonly fields and [SerializeField] ones, in the type and its bases up to
    //    MonoBehaviour), remapping Object references, also inside arrays, List<T> and [Serializable]
    //    plain classes (which are copied by value).
    // A built-in component that needs something else overrides CopyFrom (Transform does: the
    // hierarchy clone sets its local values).
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject == null ? null : _gameObject.transform; }
        }

        public override string name
        {
            get { return _gameObject == null ? base.name : _gameObject.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        // Unity 4 shortcut properties.
        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public T GetComponent<T>()
        {
            return _gameObject == null ? default(T) : _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject == null ? new T[0] : _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject == null ? default(T) : _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject == null ? new T[0] : _gameObject.GetComponentsInChildren<T>();
        }

        internal virtual void CopyFrom(Component source, Func<Object, Object> remap)
        {
            Cloner.CopyComponent(source, this, remap);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        // OnEnable has been called and OnDisable not yet.
        internal bool enabledState;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Engine.OnBehaviourEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy && !destroyed; }
        }
    }
}
