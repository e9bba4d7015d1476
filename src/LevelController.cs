/*
 * Holds the active level. On Awake it registers itself as the single CurrentLevel and keeps the
 * list of vehicles that monsters can target; it also exposes the four spawn regions and the
 * monster tint. SetVehicleCount chooses the single vehicle or the double set and destroys the
 * unused objects, and GetTargetFromPosition picks the nearest listed vehicle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
    public class LevelController : MonoBehaviour
    {
        private List<Vehicle> _vehicles;
        public SpawnRegion LeftSpawn;
        public SpawnRegion RightSpawn;
        public SpawnRegion TopSpawn;
        public SpawnRegion BottomwSpawn;
        public Vehicle SingleVehicle;
        public Vehicle[] DoubleVehicles;
        public AnimationCurve WaveCurve;
        public AnimationCurve WispCurve;
        public SpriteRenderer BackgroundSpriteRenderer;
        private Background _background;

        public static LevelController CurrentLevel { get; private set; }

        private void Awake()
        {
            // A second LevelController waking while CurrentLevel is set logs an error and throws.
            if (CurrentLevel != null)
            {
                Debug.LogError("There is allready a level active !");
                throw new System.InvalidOperationException();
            }
            CurrentLevel = this;
            _vehicles = new List<Vehicle>();
            // Defaults to the single vehicle until SetVehicleCount replaces the list.
            _vehicles.Add(SingleVehicle);
        }

        public void SetBackground(Background background)
        {
            _background = background;
            BackgroundSpriteRenderer.sprite = background.BackgroundSprite;
            // MonsterColor is set only here, so it keeps the default colour until a background is
            // applied.
            MonsterColor = background.MonsterColor;
        }

        /// <summary>
        /// Returns the vehicle with the smallest straight-line distance. On a tie the earlier entry
        /// wins, and an empty list returns null.
        /// </summary>
        public Vehicle GetTargetFromPosition(Vector3 position)
        {
            Vehicle closest = null;
            float closestDist = float.MaxValue;
            foreach (var v in _vehicles)
            {
                float dist = Vector3.Distance(v.transform.position, position);
                if (dist < closestDist)
                {
                    closestDist = dist;
                    closest = v;
                }
            }
            return closest;
        }

        public void SetVehicleCount(int count)
        {
            _vehicles = new List<Vehicle>();

            // Any count other than 1 uses the double set, so 0 or 3 behave like 2.
            if (count == 1)
            {
                foreach(var v in DoubleVehicles)
                {
                    Object.Destroy(v.gameObject);
                }
                _vehicles.Add(SingleVehicle);
            }
            else
            {
                Object.Destroy(SingleVehicle.gameObject);
                foreach(var v in DoubleVehicles)
                {
                    _vehicles.Add(v);
                }
            }            
        }

        public IEnumerable<Vehicle> CurrentVehicles
        {
            get
            {
                return _vehicles;
            }
        }

        public Color MonsterColor { get; private set; }
    }
}
