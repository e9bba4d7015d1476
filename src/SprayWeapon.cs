/*
 * Lays a trail of Spray clouds along a swipe and ticks their damage every frame. A tap in
 * FireWeapon sets the start point. Each OnSwipe fills the gap up to the finger with clouds spaced
 * MinSprayDistance apart, each costing one ammo. Update ticks every live cloud with one DOT id per
 * frame.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace ColonialDefense
{
	public class SprayWeapon : SpecialWeaponBase
	{
		public GameObject SprayPrefab;
		public AudioClip SpraySound;

		public float MinSprayDistance = 1;

		private bool _canPlaySpraySound = true;
		
		private bool _isActive;
		protected List<Spray> CurrentSprays;
		
		private Vector2 _lastSprayPoint;

		protected virtual void Start()
		{
			// The start point sits at (1000, 1000) until a tap sets a real one.
			_lastSprayPoint = new Vector2(1000, 1000);
			CurrentSprays = new List<Spray>(32);
		}

		protected virtual void Update()
		{
			// A single id is shared by all clouds this frame, so a monster is damaged at most once
			// per frame by this weapon.
			int dotID = DotID.NextID;
			
			for (int i = 0; i < CurrentSprays.Count; ++i)
			{
				Spray spray = CurrentSprays[i];
				
				if (spray == null)
				{
					// Destroyed clouds are removed, and stepping i back keeps the next cloud from
					// being skipped.
					CurrentSprays.RemoveAt(i);
					--i;
					continue;
				}
				
				spray.SprayTick(dotID);
			}
		}
		
		public override void FireWeapon(Vector2 targetPoint)
		{
			_lastSprayPoint = targetPoint;
		}

		public override void OnSwipe(SwipePoint start, SwipePoint finish)
		{
			// For example, with the last point at (0,0), the finger at (3.5,0) and
			// MinSprayDistance 1, clouds go at 1, 2 and 3, and the remaining 0.5 waits for a later
			// swipe event.
			while (Vector2.Distance(finish.Point, _lastSprayPoint) > MinSprayDistance)
			{
				if (_canPlaySpraySound == true)
				{
					// The sound plays once and is then blocked until ResetSpraySound waits out the
					// clip's length.
					_canPlaySpraySound = false;

					if (SpraySound != null)
					{
						AudioUtilities.Play(SpraySound, 1f);
						StartCoroutine(ResetSpraySound(SpraySound.length));
					}

				}

				Vector2 normal = finish.Point - _lastSprayPoint;
				normal.Normalize();
				Vector2 sprayPoint = _lastSprayPoint + (normal * MinSprayDistance);

				GameObject sprayGO = Instantiate(this.SprayPrefab, sprayPoint.ToV3(), Quaternion.identity) as GameObject;
				Spray spray = sprayGO.GetComponent<Spray>();
				CurrentSprays.Add(spray);
				
				// The cloud's angle follows this swipe segment's direction, not the gap being
				// filled.
				Vector2 sprayDir = finish.Point - start.Point;
				spray.SetSprayAngle(Mathf.Rad2Deg * Mathf.Atan2(sprayDir.y, sprayDir.x));

				_lastSprayPoint = sprayPoint;

				RemainingAmmo--;
				
				if (RemainingAmmo <= 0)
				{
					_isActive = false;
					TriggerWeaponEmpty();
					// When ammo runs out, laying stops partway through the gap.
					return;
				}
			}
		}

		private IEnumerator ResetSpraySound(float delay)
		{
			yield return new WaitForSeconds(delay);

			_canPlaySpraySound = true;
		}
		
		public override void OnSwipeFinished(InputSwipe swipe)
		{
			// The start point is reset, so the next swipe starts from the next tap.
			_lastSprayPoint = new Vector2(1000, 1000);
		}

		public override void OnBecomeActive()
		{
			base.OnBecomeActive();
			
			_isActive = true;
		}
		
		public override void OnWeaponFinished()
		{
		}

		public override void OnPurchase()
		{
			base.OnPurchase();
		}

		public override void OnBecomeInactive()
		{
			base.OnBecomeInactive();
			
			_isActive = false;
		}
	}
}
