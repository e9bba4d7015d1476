/*
 * Shows a health bar stage sprite picked by index, with Reset returning it to stage 0.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class VehicleHealthBar : MonoBehaviour
    {
        public Sprite[] HealthBarStages;

        private SpriteRenderer _sprite;
        private int _currentStage;


        private void Start()
        {
            _sprite = GetComponent<SpriteRenderer>();
        }

        public void Reset()
        {
            // Fetched again here because Vehicle.Start may call Reset before this component's
            // Start has run.
            _sprite = GetComponent<SpriteRenderer>();
            _sprite.sprite = HealthBarStages[0];
        }

        public void SetFrame(int frame)
        {
            _sprite.sprite = HealthBarStages[frame];
        }
    }
}
