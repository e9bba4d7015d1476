/*
 * Tracks a vehicle's hit points, swapping its sprite and health bar stage on each unshielded hit.
 * When health reaches zero it blows up once. A primary shield set through AddShield takes hits
 * instead. The explosion hides the vehicle, spawns BodyPrefab and raises OnDestroy for listeners.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class Vehicle : MonoBehaviour
    {
        public VehicleHealthBar HealthBar;
        public int MaxHealth = 3;
        public Sprite[] HealthSprites;
        public bool CanLose = true;

        private int _currentHealth;
        private SpriteRenderer _sprite;

        public GameObject BodyPrefab;
        public AudioClip ExplodeSound;

        private Shield _shield;
        private Shield _secondaryShield;

        private bool _blewUp;

        public event System.Action OnDestroy;

        /// <summary>
        /// True while the primary shield slot is empty, and CanAddSecondaryShield does the same for
        /// the secondary slot.
        /// </summary>
        public bool CanAddShield
        {
            get { return _shield == null; }
        }

        public bool CanAddSecondaryShield
        {
            get { return _secondaryShield == null; }
        }

        private void Start()
        {
            _currentHealth = MaxHealth;
            _sprite = GetComponent<SpriteRenderer>();
            _sprite.sprite = HealthSprites[0];
            HealthBar.Reset();
        }

        public void AddShield(Shield shield, bool isSecondary)
        {
            if (isSecondary)
            {
                _secondaryShield = shield;
            }
            else
            {
                _shield = shield;
            }
        }

        private void Update()
        {
        }

        public void OnTakeDamage(Monster source)
        {
            // The shield takes the whole hit and health is untouched.
            if (_shield != null)
            {
                _shield.OnHit(source);
                return;
            }

            _currentHealth -= 1;
            // Damage taken so far picks the stage. With MaxHealth 3, the first hit leaves 2 health
            // and shows index 1, the second shows index 2, and the third reaches 0. HealthSprites
            // and the bar's stages need at least MaxHealth entries.
            int visualIndex = MaxHealth - _currentHealth;

            if (_currentHealth <= 0)
            {
                // When the vehicle cannot lose, health keeps falling below zero but the sprite
                // stays at its last stage.
                if (!CanLose)
                {
                    return;
                }

                // Later hits after the explosion return here, so it runs once.
                if (_blewUp)
                {
                    return;
                }
                _blewUp = true;
                // The renderer is hidden but the game object itself is not destroyed here.
                renderer.enabled = false;
                Destroy(HealthBar.gameObject);
                Instantiate(BodyPrefab, transform.position, transform.rotation);
                AudioUtilities.Play(ExplodeSound, 1f);

                if (OnDestroy != null)
                {
                    OnDestroy();
                }
            }
            else
            {
                _sprite.sprite = HealthSprites[visualIndex];
                HealthBar.SetFrame(visualIndex);
            }

        }
    }
}
