/*
 * Factory helpers that the scene and prefab builders use to create GameObjects in code. Every
 * helper goes through Node, which parents first and adds components second. Each wrapper then
 * fills in the one or two fields its component needs (sprite, text, target graphic, listener) and
 * returns the component for further wiring. Art, Arts and Sound produce named placeholder assets;
 * those names are what ShowCommand prints for sprites and clips.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Building blocks for scenes and prefabs: objects, UI panels, texts, images, buttons wired to a
    /// method, input fields, and blank placeholder art and sound.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// An object under parent (none: a root), parented before its components are added, so
        /// nothing under the inactive prefab holder wakes up.
        /// </summary>
        public static GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // With worldPositionStays false, the object keeps its local values and starts at
                // the parent's origin.
                go.transform.SetParent(parent, false);
            }
            foreach (Type t in components)
            {
                // Components are added in the order given, after parenting.
                go.AddComponent(t);
            }
            return go;
        }

        /// <summary>A prefab template under Engine.PrefabRoot.</summary>
        public static GameObject Prefab(string name, int layer, params Type[] components)
        {
            var go = Node(name, Engine.PrefabRoot.transform, components);
            // Only the root gets the layer; children made with Node stay on the default layer.
            go.layer = layer;
            return go;
        }

        /// <summary>
        /// Extension that sets the local position with z fixed at 0 and returns the same object, so
        /// it chains, e.g. Ui.Node(...).At(4f, 0f).
        /// </summary>
        public static GameObject At(this GameObject go, float x, float y)
        {
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        public static GameObject Panel(string name, Transform parent, bool active = true)
        {
            var go = Node(name, parent, typeof(RectTransform), typeof(Image));
            // The panel's sprite is named after the panel itself.
            go.GetComponent<Image>().sprite = Art(name);
            // The active flag is applied last, after the object is fully built, so a panel passed
            // false starts hidden.
            go.SetActive(active);
            return go;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            var t = Node(name, parent, typeof(Text)).GetComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent)
        {
            var image = Node(name, parent, typeof(Image)).GetComponent<Image>();
            image.sprite = Art(name);
            return image;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick)
        {
            var go = Node(name, parent, typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            // The Image on the same object becomes the button's target graphic, so the button's
            // state transitions apply to it.
            button.targetGraphic = go.GetComponent<Image>();
            if (onClick != null)
            {
                // A null onClick is allowed and gives a button with no listener.
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static InputField Input(string name, Transform parent)
        {
            var go = Node(name, parent, typeof(Image), typeof(InputField));
            var field = go.GetComponent<InputField>();
            // As with Button, the field's own Image is its target graphic.
            field.targetGraphic = go.GetComponent<Image>();
            return field;
        }

        public static Sprite Art(string name)
        {
            return Sprite.Create(name);
        }

        public static Sprite[] Arts(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                // Names are suffixed _0 to _count-1, so Arts("Spark", 3) gives Spark_0, Spark_1
                // and Spark_2; a count of 0 gives an empty array.
                sprites[i] = Sprite.Create(name + "_" + i);
            }
            return sprites;
        }

        /// <summary>
        /// Clips last half a second unless the caller passes a length.
        /// </summary>
        public static AudioClip Sound(string name, float seconds = 0.5f)
        {
            return AudioClip.Create(name, seconds);
        }
    }
}
