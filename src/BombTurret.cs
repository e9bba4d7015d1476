/*
 * After it spawns, the turret repeatedly picks a random point near itself, spawns dust there and
 * plays an explosion sound. Each time it also starts an expanding ring that damages monsters
 * around the turret itself. KillMonsters runs this loop until TurretLifetime is used up in steps
 * of ExplosionDelay, waits one more delay and then destroys the turret. Each step starts its own
 * RingAnimation coroutine, so rings can overlap.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ColonialDefense
{
	public class BombTurret : Turret
	{
		public GameObject ExplosionPrefab;
		public AudioClip ExplosionSound;
		public Transform RingTransform;
		public SpriteRenderer RingSprite;
		public AnimationCurve RingScale;
		public AnimationCurve RingAlpha;
		public GameObject DustPrefab;

		public float ExplosionRadius = 2f;
		public float ExplosionLocationRadius = 3f;
		public float TurretLifetime = 8f;
		public float ExplosionDelay = 0.5f;
		public float MaxRingRadius = 4f;
		public float RingAnimationTime = 0.45f;

		protected override void Start()
		{
			base.Start();

			// The ring stays hidden until a ring animation turns it on, and each animation hides
			// it again when it ends.
			this.RingSprite.enabled = false;
		}

		protected override IEnumerator KillMonsters()
		{
			float life = TurretLifetime;

			while (life > 0f)
			{
				yield return new WaitForSeconds(ExplosionDelay);

				// With the defaults, 8 seconds in steps of 0.5 gives 16 bursts, then one more 0.5
				// second wait before destruction.
				life -= ExplosionDelay;

				// The offset is a random point inside a circle of radius ExplosionLocationRadius,
				// which is 3 units with the defaults.
				Vector3 explosionPosition = this.transform.position + (UnityEngine.Random.insideUnitCircle * ExplosionLocationRadius).ToV3();

				// Handle values to close to the tower... (Aesthetic)
				if (Vector3.Distance(this.transform.position, explosionPosition) < ExplosionLocationRadius*0.5f)
				{
					// A point closer than half the radius is pushed out along the same direction
					// to exactly half. With the defaults, a point 0.5 units away ends up 1.5 units
					// away.
					Vector3 toHit = (explosionPosition - this.transform.position).normalized;
					explosionPosition = this.transform.position + (toHit*ExplosionLocationRadius*0.5f);
				}

				StartCoroutine(RingAnimation());

				Instantiate(DustPrefab, explosionPosition, Quaternion.identity);

				AudioUtilities.Play(ExplosionSound, 1f);
			}

			yield return new WaitForSeconds(ExplosionDelay);
			Destroy(this.gameObject);
		}

		private IEnumerator RingAnimation()
		{
			// Each ring hits a monster only once, so a monster takes 1 damage per ring; separate
			// rings keep separate lists.
			List<Monster> allreadyHit = new List<Monster>();

			float time = 0;
			float baseScale = RingTransform.localScale.x;

			this.RingSprite.enabled = true;

			while (time < RingAnimationTime)
			{
				time += Time.deltaTime;

				// The curves are read in seconds since the ring started, and the scale is relative
				// to the ring's starting x scale.
				float scale = RingScale.Evaluate(time) * baseScale;
				float alpha = RingAlpha.Evaluate(time);

				RingTransform.localScale = new Vector3(scale, scale, scale);
				RingSprite.color = new Color(1f, 1f, 1f, alpha);

				// The hit radius grows with the visual scale, and it is centred on the turret, not
				// on the dust position.
				Collider2D[] hits = Physics2D.OverlapCircleAll(this.transform.position, this.MaxRingRadius * scale, LayerMasks.Monster);

				foreach (Collider2D hit in hits)
				{
					Monster monster = hit.GetComponent<Monster>();

					if (monster != null)
					{
						if (allreadyHit.Contains(monster)) { continue; }
						allreadyHit.Add(monster);

						monster.TakeDamage(1f);
					}
				}

				yield return null;
			}

			this.RingSprite.enabled = false;
		}
	}
}
