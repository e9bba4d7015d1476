/*
 * Places a laser wall with a tap and a swipe. The tap creates the wall and two pillars at the
 * point, and the swipe drags the second pillar. On release the wall is activated and the weapon is
 * emptied, or, if the placement is invalid, the wall and both pillars are destroyed. Only one wall
 * can be in placement at a time.
 */
using System;
using UnityEngine;

namespace ColonialDefense
{
	[RequireComponent(typeof(AudioSource))]
	public class LaserSprayWeapon : SprayWeapon, IWeaponCombo
	{
		public float MaxLength = 15f;

		public GameObject PillarPrefab;
		public GameObject LaserPrefab;

		private Type[] _comboTypes;

		private GameObject _pillarA;
		private GameObject _pillarB;

		private SprayLaserWall _laser;

		public Type[] ComboParts
		{
			get
			{
				if (_comboTypes == null)
				{
					_comboTypes = new Type[] {typeof(LaserWeapon), typeof(SprayWeapon)};
				}
				return _comboTypes;
			}
		}

		public override void FireWeapon(Vector2 targetPoint)
		{
			// A wall still being placed blocks a new tap until its swipe finishes.
			if (_laser != null) { return; }

			GameObject laserWallGO = Instantiate(LaserPrefab, targetPoint.ToV3(), Quaternion.identity) as GameObject;
			_laser = laserWallGO.GetComponent<SprayLaserWall>();

			_pillarA = Instantiate(PillarPrefab, targetPoint.ToV3(), Quaternion.identity) as GameObject;
			_pillarB = Instantiate(PillarPrefab, targetPoint.ToV3(), Quaternion.identity) as GameObject;
			
			// The wall's Start and Update read the pillars, so Setup must run right after
			// Instantiate.
			_laser.Setup(_pillarA, _pillarB);
		}

		public override void OnSwipe(SwipePoint start, SwipePoint finish)
		{
			if (_pillarB != null)
			{
				// Pillar A stays at the tap point; only pillar B follows the finger.
				_pillarB.transform.position = finish.Point.ToV3();
			}
		}

		public override void OnSwipeFinished(InputSwipe swipe)
		{

			if (_laser == null){ return;}

			if (_laser.IsPlacementOk)
			{
				_laser.Activate();
				// One wall uses up all the ammo.
				RemainingAmmo = 0;

				TriggerWeaponEmpty();
			}
			else
			{
				Destroy(_laser.gameObject);
				Destroy(_pillarA);
				Destroy(_pillarB);
			}

			// References are cleared on both paths so the next tap can start a new wall; an active
			// wall destroys its own pillars.
			_pillarA = _pillarB = null;
			_laser = null;
		}
	}
}
