/*
 * A weapon that places a turret by swipe. The first swipe update spawns a placeholder at the swipe
 * start unless a vehicle is within 1 unit, and later updates aim it at the current swipe end.
 * Finishing the swipe either discards the placeholder, if its spot is blocked, or replaces it with
 * the real turret and empties the weapon.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class TurretWeapon : SpecialWeaponBase
    {
        public GameObject TurretPrefab;
        public GameObject TurretPlaceholderPrefab;

        private GameObject _currentPlaceholderObj;
        private TurretPlaceholder _currentPlaceholder;
        private ETurretPlacementState _placementState;

        // Use this for initialization
        void Start()
        {
            _placementState = ETurretPlacementState.None;
        }

        // Update is called once per frame
        void Update()
        {
        }

        public override void FireWeapon(Vector2 targetPoint)
        {
            //No op because this weapon fires on swipe
        }

        public override void OnBecomeActive()
        {
            base.OnBecomeActive();
            _placementState = ETurretPlacementState.ReadyForPlacement;
        }

        public override void OnWeaponFinished()
        {
            base.OnWeaponFinished();
        }

        public override void OnPurchase()
        {
            base.OnPurchase();
        }

        public override void OnBecomeInactive()
        {
            base.OnBecomeInactive();
        }

        private void OnTap(Vector2 point)
        {
            
        }
        public override void OnSwipe(SwipePoint start, SwipePoint end)
        {
            //we need to spawn the placeholder now.
            if (_currentPlaceholderObj == null)
            {
                //make sure we arent over something
                var hits = Physics2D.OverlapCircleAll(start.Point, 1.0f, LayerMasks.Vehicle);
                // A vehicle within 1 unit of the swipe start blocks spawning for this update. The
                // placeholder field stays null, so the next swipe update tries again.
                if (hits.Length > 0)
                {
                    return;
                }

                _currentPlaceholderObj = Instantiate(TurretPlaceholderPrefab, VectorExtentions.ToV3(start.Point), Quaternion.identity) as GameObject;
                _currentPlaceholder = _currentPlaceholderObj.GetComponentInChildren<TurretPlaceholder>();
            }

            Vector3 endPoint = VectorExtentions.ToV3(end.Point);

            // Aims the placeholder from its own position toward the swipe end. For example, an end
            // point directly to the left gives 180°.
            Vector3 dir = endPoint - _currentPlaceholderObj.transform.position;
            float angle = Mathf.Rad2Deg*Mathf.Atan2(dir.y, dir.x);
            _currentPlaceholderObj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }

        public override void OnSwipeFinished(InputSwipe swipe)
        {
            // With no placeholder, because every spawn attempt was blocked, the swipe ends with no
            // effect.
            if (_currentPlaceholder == null)
                return;

            if (!_currentPlaceholder.IsPlacementOk)
            {
                // Unity's null check treats the destroyed placeholder as null afterwards, so the
                // next swipe spawns a fresh one.
                Destroy(_currentPlaceholderObj);
                return;
            }

            // The turret takes the placeholder's position and aim. Setting ammo to 0 means one
            // placement uses the whole weapon.
            Instantiate(TurretPrefab, _currentPlaceholderObj.transform.position, _currentPlaceholderObj.transform.rotation);
            Destroy(_currentPlaceholderObj);
            RemainingAmmo = 0;
            TriggerWeaponEmpty();
        }
    }
}
