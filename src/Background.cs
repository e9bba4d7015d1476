/*
 * Holds a background sprite and a monster colour as inspector data, with no behaviour of its own.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class Background : MonoBehaviour
    {
        public Sprite BackgroundSprite;
        public Color MonsterColor;
    }
}
