// Stand-in for Unity 4's UnityEngine (not the real engine): UI Graphic, Image and Text, which hold their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public Graphic()
        {
            raycastTarget = true;
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool raycastTarget { get; set; }
    }

    public class Image : Graphic
    {
        public Image()
        {
            fillAmount = 1f;
        }

        public Sprite sprite { get; set; }

        /// <summary>
        /// This stub stores fillAmount as given, unlike Unity, which clamps it to the range 0..1.
        /// </summary>
        public float fillAmount { get; set; }
    }

    public class Text : Graphic
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }
}
