// Stand-in for Unity 4's UnityEngine (not the real engine): EventSystem, event data and handler interfaces of the UI.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _fallback;

        // Driver: whether the pointer is over a UI element (set by the start; false by default).
        public static bool PointerOverUI;

        // The first live EventSystem of the scene, else a detached one that answers the same.
        public static EventSystem current
        {
            get
            {
                EventSystem inScene = FindObjectOfType<EventSystem>();
                if (inScene != null)
                {
                    return inScene;
                }
                if ((object)_fallback == null)
                {
                    _fallback = new EventSystem();
                }
                return _fallback;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return PointerOverUI;
        }
    }

    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
    }
}
