/*
 * Builds a plain-text snapshot of the current frame for the `show` command. It queries every live
 * object of each kind with FindObjectsOfType and appends one section per kind to a single
 * StringBuilder: a header, texts, buttons, input fields, playing sounds and world objects.
 * StoreColour and SlotState add per-button suffixes, and Path names each text by its place in the
 * hierarchy. Numbers meant for comparison are formatted with the invariant culture, so the output
 * does not change with the machine's locale. The only state kept between calls is the reflected
 * field handle.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using ColonialDefense;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// `show`: the screen as text. The scene, the visible texts, buttons and input fields (active in
    /// the hierarchy; a button that can't be clicked is marked, a store item's colour shown), the
    /// sounds playing (clip and object), and the world's objects with their positions in world
    /// units (health for monsters and vehicles).
    /// </summary>
    public static class ShowCommand
    {
        /// <summary>
        /// Vehicle keeps its current health in a non-public instance field, so it is read by
        /// reflection. The handle is resolved once, when the class is first used. The string must
        /// match the private field's name exactly, or GetField yields null.
        /// </summary>
        private static readonly FieldInfo VehicleHealth =
            typeof(Vehicle).GetField("_currentHealth", BindingFlags.Instance | BindingFlags.NonPublic);

        public static string Render()
        {
            var sb = new StringBuilder();
            // LiveTracker.Instance must exist when Render runs. Time is shown to one decimal, so
            // 12.345 s prints as "12.3s".
            sb.AppendFormat(CultureInfo.InvariantCulture, "scene {0}, time {1:0.0}s, lives {2}/{3}\n",
                Application.loadedLevelName, Time.time, LiveTracker.Instance.Lives, LiveTracker.Instance.MaxLives);

            sb.Append("texts:\n");
            foreach (var text in Object.FindObjectsOfType<Text>())
            {
                // Texts with an empty string are skipped; a label that exists but shows nothing
                // leaves no line.
                if (text.text.Length > 0)
                {
                    sb.AppendFormat("  {0}: \"{1}\"\n", Path(text.transform), text.text);
                }
            }
            sb.Append("buttons:");
            foreach (var button in Object.FindObjectsOfType<Button>())
            {
                // Only buttons that are active in the hierarchy and enabled are listed. All of
                // them go on one line, each preceded by a space.
                if (button.isActiveAndEnabled)
                {
                    // The suffixes are joined with no separator, e.g. a disabled store item shows
                    // as "Buy(not interactable)[grey]".
                    sb.Append(" ").Append(button.name).Append(button.IsInteractable() ? "" : "(not interactable)")
                        .Append(StoreColour(button)).Append(SlotState(button));
                }
            }
            sb.Append("\n");
            // Unlike buttons, input fields are listed whether or not they are active.
            foreach (var field in Object.FindObjectsOfType<InputField>())
            {
                sb.AppendFormat("input {0}: \"{1}\"\n", field.name, field.text);
            }
            sb.Append("sounds:");
            foreach (var source in Object.FindObjectsOfType<AudioSource>())
            {
                // Only sources currently playing are listed, as clip name followed by the owning
                // object's name in parentheses.
                if (source.isPlaying)
                {
                    sb.Append(" ").Append(source.clip.name).Append("(").Append(source.name).Append(")");
                }
            }
            sb.Append("\n");

            sb.Append("world:\n");
            // Every Transform is visited. UI elements (RectTransform) and cameras are skipped so
            // that only world objects remain.
            foreach (var t in Object.FindObjectsOfType<Transform>())
            {
                if (t is RectTransform || t.GetComponent<Camera>() != null)
                {
                    continue;
                }
                var monster = t.GetComponent<Monster>();
                var vehicle = t.GetComponent<Vehicle>();
                var sprite = t.GetComponent<SpriteRenderer>();
                // Bare grouping nodes are left out: an object is kept only if it has a Monster,
                // Vehicle, SpriteRenderer or 2D collider.
                if (monster == null && vehicle == null && sprite == null && t.GetComponent<Collider2D>() == null)
                {
                    continue;
                }
                Vector3 p = t.position;
                // Only x and y are printed, to two decimals; z is ignored.
                sb.AppendFormat(CultureInfo.InvariantCulture, "  {0} ({1:0.00}, {2:0.00})", t.name, p.x, p.y);
                // The sprite name appears only when the renderer is enabled and actually has a
                // sprite assigned.
                if (sprite != null && sprite.sprite != null && sprite.enabled)
                {
                    sb.Append(" sprite ").Append(sprite.sprite.name);
                }
                if (monster != null)
                {
                    // The "0.#" format drops a zero fraction, so 7.5 of 10 prints "health 7.5/10".
                    sb.AppendFormat(CultureInfo.InvariantCulture, " health {0:0.#}/{1:0.#}", monster.Health, monster.MaxHealth);
                }
                if (vehicle != null)
                {
                    // The reflected value is boxed and formatted by its own ToString, without the
                    // invariant culture used elsewhere.
                    sb.AppendFormat(" health {0}/{1}", VehicleHealth.GetValue(vehicle), vehicle.MaxHealth);
                }
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>A store item's state as its image shows it: [green] owned, [grey] not offered, [white].</summary>
        private static string StoreColour(Button button)
        {
            // Only buttons carrying an InAppPurchase get a colour; every other button returns an
            // empty suffix.
            var image = button.GetComponent<InAppPurchase>() == null ? null : button.GetComponent<Image>();
            if (image == null)
            {
                return "";
            }
            // Colours are compared exactly, so any other tint, such as one partway through a fade,
            // yields no suffix.
            return image.color == Color.green ? "[green]" : image.color == Color.grey ? "[grey]" : image.color == Color.white ? "[white]" : "";
        }

        /// <summary>A weapon slot's icon (locked, enabled or cooling down), active mark and cooldown.</summary>
        private static string SlotState(Button button)
        {
            var slot = button.GetComponent<WeaponSlot>();
            // Buttons without a WeaponSlot, and slots whose icon has no sprite, add nothing.
            if (slot == null || slot.WeaponIcon.sprite == null)
            {
                return "";
            }
            // The cooldown fraction is the overlay's vertical scale: 0 means ready, and 0.25
            // prints ", cooldown 25%".
            float cooldown = slot.CooldownOverlay.transform.localScale.y;
            // The result looks like "[LaserIcon, active, cooldown 40%]". The parts are omitted
            // when the slot is inactive or ready.
            return "[" + slot.WeaponIcon.sprite.name + (slot.ActiveIndicator.activeSelf ? ", active" : "")
                + (cooldown > 0f ? string.Format(CultureInfo.InvariantCulture, ", cooldown {0:0}%", cooldown * 100f) : "") + "]";
        }

        /// <summary>
        /// Joins names from just below the root down to t. The loop stops once a node has no
        /// parent, so the root itself is never included. For example, Canvas/Panel/Label gives
        /// "Panel/Label", and a root object gives just its own name.
        /// </summary>
        public static string Path(Transform t)
        {
            string path = t.name;
            for (var p = t.parent; p != null && p.parent != null; p = p.parent)
            {
                path = p.name + "/" + path;
            }
            return path;
        }
    }
}
