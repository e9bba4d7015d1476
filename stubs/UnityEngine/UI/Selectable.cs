// Stand-in for Unity 4's UnityEngine (not the real engine): UI Selectable, Button and InputField.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public Selectable()
        {
            interactable = true;
        }

        public bool interactable { get; set; }

        public Graphic targetGraphic { get; set; }

        public virtual bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        // A click: onClick runs when the button is active, enabled and interactable, as in Unity.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;
        private SubmitEvent _onEndEdit = new SubmitEvent();
        private OnChangeEvent _onValueChange = new OnChangeEvent();

        // Setting the text raises onValueChange when it differs.
        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == _text)
                {
                    return;
                }
                _text = v;
                _onValueChange.Invoke(_text);
            }
        }

        public int characterLimit { get; set; }

        public SubmitEvent onEndEdit
        {
            get { return _onEndEdit; }
            set { _onEndEdit = value; }
        }

        // Driver helper: the user types text and submits it (onEndEdit with the text).
        public void Submit(string typed)
        {
            text = typed;
            _onEndEdit.Invoke(_text);
        }
    }
}
