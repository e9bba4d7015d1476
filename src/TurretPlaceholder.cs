/*
 * The preview shown while placing a turret, tinted to show whether the spot is free. Any trigger
 * enter marks the spot bad, and it becomes acceptable again only when exits bring the overlap
 * count back to zero.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class TurretPlaceholder : MonoBehaviour
    {
        public Color PlacementOkColor;
        public Color PlacementBadColor;

        public bool IsPlacementOk
        {
            get { return _isPlacementOk; }
            // Every assignment recolors the sprite, so this must not be set before Start has
            // fetched _sprite.
            private set
            {
                _isPlacementOk = value;
                _sprite.color = _isPlacementOk ? PlacementOkColor : PlacementBadColor;
            }
        }

        private int _vehicleOverlaps;
        private SpriteRenderer _sprite;
        private bool _isPlacementOk;

        void Start()
        {
            _sprite = GetComponent<SpriteRenderer>();
            IsPlacementOk = true;
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            _vehicleOverlaps++;
            IsPlacementOk = false;
        }

        public void OnTriggerExit2D(Collider2D other)
        {
            _vehicleOverlaps--;
            IsPlacementOk = _vehicleOverlaps == 0;
        }

    }
}
