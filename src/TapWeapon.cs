/*
 * The default tap weapon has unlimited use: RemainingAmmo reports -1 and AmmoPercentage reports 1.
 * A tap finds monsters within TapRadius, calls OnTap on each enemy and reports tap kills to
 * ScoreManager. If no enemy was hit, friendly monsters in range each take one damage instead. Each
 * tap also leaves a randomly rotated scorch, an effect and a random ground sound. Swipes do
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ColonialDefense
{
	public class TapWeapon : MonoBehaviour, IWeaponInterface
	{
		public float RemainingAmmo
		{
			get { return -1; }
		}

		public float AmmoPercentage
		{
			get { return 1; }
		}

		public float TapRadius;

		public AudioClip[] TapGroundSounds;
		public GameObject TapScorch;
		public GameObject TapEffect;

		private int _targetLayerMask;
		private List<Monster> _friendlyList;
		
		void Start()
		{
			// The mask is looked up by layer name once at start.
			_targetLayerMask = LayerMask.GetMask("Monster");
			_friendlyList = new List<Monster>();
		}
		
		public void FireWeapon(Vector2 targetPoint)
		{
			int enemiesHit = 0; 

			// The list is reused and cleared on each tap.
			_friendlyList.Clear();

			Collider2D[] hits = Physics2D.OverlapCircleAll(targetPoint, TapRadius, _targetLayerMask);
			
			foreach (Collider2D hit in hits)
			{
				Monster monster = hit.GetComponent<Monster>();
		
				if (monster ==null){ continue;}

				if (monster.IsEnemy == false)
				{
					_friendlyList.Add(monster);
					continue;
				}

				// A tap hurts through OnTap, which a wisp ignores; a tap that kills counts for tap-kill
				// scoring.
				monster.OnTap();
				// Health is read right after OnTap, so a monster at zero or below is counted as a
				// tap kill.
				bool isKilled = monster.Health <= 0;

				if (isKilled)
				{
					ScoreManager.Instance.OnTapKill(monster.transform.position);
				}
				
				enemiesHit++;
			}

			// Friendlies are hurt only when the tap missed every enemy; a tap that reaches an
			// enemy spares nearby friendlies.
			if (enemiesHit == 0)
			{
				foreach (Monster friendly in _friendlyList)
				{
					friendly.TakeDamage (1f);
				}
			}

			Instantiate(TapScorch, targetPoint.ToV3(), QuaterionExtentions.Random2D());
			Instantiate(TapEffect, targetPoint.ToV3(), Quaternion.identity);
			AudioUtilities.PlayRandom(TapGroundSounds, 0.6f);
		}
		
		public void OnSwipe(SwipePoint start, SwipePoint finish)
		{
		}
		
		public void OnSwipeFinished(InputSwipe swipe)
		{
		}
	}
}
