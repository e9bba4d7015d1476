/*
 * On Awake, tints the attached sprite with the current level's monster colour (white when no level
 * exists), hue-shifted by a random amount within plus or minus MaxShift. An object without a
 * SpriteRenderer is left unchanged.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class HueShift : MonoBehaviour
    {
        public float MaxShift;

        void Awake()
        {
            var sprite = GetComponent<SpriteRenderer>();
            if (sprite == null) return;

            float shift = Random.Range(-MaxShift, MaxShift);
            Color col;
            if (LevelController.CurrentLevel != null)
            {
                col = LevelController.CurrentLevel.MonsterColor;
            }
            else
            {
                col = Color.white;
            }
            sprite.color = col.HueShift(shift);
        }
    }
}
