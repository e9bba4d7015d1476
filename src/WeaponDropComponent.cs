/*
 * Lets a weapon slot accept another slot's weapon by drag and drop through Unity's EventSystem. On
 * a drop it restores the container's colour and asks its own slot to combine with the slot the
 * dragged object came from.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ColonialDefense
{
    public class WeaponDropComponent : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public WeaponSlot WeaponSlot;
        public Color HighlightColor = Color.cyan;
        public Image ContainerImage;
        private Color normalColor;

        /// <summary>
        /// The colour present when the component is enabled is taken as the normal colour that
        /// OnDrop restores.
        /// </summary>
        public void OnEnable()
        {
            if (ContainerImage != null)
            {
                normalColor = ContainerImage.color;
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (ContainerImage != null)
            {
                ContainerImage.color = normalColor;
            }
            Sprite dropped = GetDropSprite(eventData);
            var draggedSlot = GetWeaponSlot(eventData);
            // A drag from an object whose parent has no WeaponSlot does nothing.
            if (draggedSlot != null)
            {
                WeaponSlot.AttemptComboWith(draggedSlot);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (ContainerImage == null)
            {
                return;
            }
            Sprite dropped = GetDropSprite(eventData);

            if (dropped != null)
            {
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (ContainerImage == null)
            {
                return;
            }
        }

        /// <summary>
        /// Returns null when nothing is being dragged or when the dragged object has no Image.
        /// </summary>
        private Sprite GetDropSprite(PointerEventData data)
        {
            var originalObj = data.pointerDrag;
            if (originalObj == null)
                return null;

            var srcImage = originalObj.GetComponent<Image>();
            if (srcImage == null)
                return null;

            return srcImage.sprite;
        }

        /// <summary>
        /// Looks on the dragged object's parent, not on the object itself, so a dragged image is
        /// expected to sit directly under its WeaponSlot.
        /// </summary>
        private WeaponSlot GetWeaponSlot(PointerEventData data)
        {
            var originalObj = data.pointerDrag;
            if (originalObj == null)
                return null;

            return originalObj.transform.parent.GetComponent<WeaponSlot>();
        }
    }
}
