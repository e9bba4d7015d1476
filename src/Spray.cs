/*
 * A single cloud laid by SprayWeapon. It collects enemy monsters that enter its trigger, raises
 * their SlowCount while they stay inside, and drains their health whenever the weapon calls
 * SprayTick. A coroutine started in Start grows, spins and thins the air sprite for Lifetime
 * seconds. It then releases all slows, disables the collider, fades both sprites over a second and
 * destroys the object. Subclasses override the tick and trigger handlers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ColonialDefense;

namespace ColonialDefense
{
	public class Spray : MonoBehaviour
	{
		public float Lifetime = 4f;
		public float SprayDPS = 1f;

		public Sprite[] SprayFloorSprites;
		public Sprite[] SprayAirSprites;

		public SpriteRenderer FloorSprite;
		public SpriteRenderer AirSprite;

		// Made with the cloud, not in Start: the weapon reads and ticks a cloud from the frame
		// it is laid.
		protected List<Monster> SlowedMonsters = new List<Monster>();

		private void Start()
		{
			// Start replaces the list with a new, empty one.
			this.SlowedMonsters = new List<Monster>();

			// The integer Range excludes its maximum, so any sprite in the array can be picked; an
			// empty array would throw.
			FloorSprite.sprite = SprayFloorSprites[UnityEngine.Random.Range(0, SprayFloorSprites.Length)];
			AirSprite.sprite = SprayAirSprites[UnityEngine.Random.Range(0, SprayAirSprites.Length)];
			this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
			AirSprite.transform.rotation = Quaternion.Euler(new Vector3(0,0,UnityEngine.Random.Range(0f, 360f)));

			StartCoroutine(this.SprayAnimateAndRemove());
		}

		public void SetSprayAngle(float angle)
		{
			this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
		}

		public virtual void SprayTick(int dotID)
		{
			// Tick all the monsters.
			for (int i = 0; i < this.SlowedMonsters.Count; ++i)
			{
				Monster currentMonster = this.SlowedMonsters[i];

				if (currentMonster == null) 
				{ 
					// A destroyed monster is removed in place, and stepping i back keeps the next
					// entry from being skipped.
					this.SlowedMonsters.RemoveAt(i); 
					--i;
					continue; 
				}
				// The weapon passes one id per frame to every cloud, so a monster in several
				// overlapping clouds is damaged only by the first cloud that ticks it. For
				// example, two overlapping clouds with SprayDPS 1 still deal 1 damage per second.
				if (currentMonster.CurrentDOT_ID == dotID) { continue; }

				currentMonster.CurrentDOT_ID = dotID;
				// Ticks are driven from Update, so each does one frame's share of SprayDPS.
				currentMonster.Health -= this.SprayDPS * Time.deltaTime;
			}
		}

		public virtual void OnTriggerEnter2D (Collider2D other)
		{
			Monster monster = other.gameObject.GetComponent<Monster>();
			
			if (monster == null){ return;}
			if (monster.IsEnemy == false){ return;}

			// The duplicate check keeps a repeated enter from raising SlowCount twice for one
			// monster.
			if (this.SlowedMonsters.Contains(monster)) {return;}

			this.SlowedMonsters.Add(monster);
			monster.SlowCount++;
		}
		
		public virtual void OnTriggerExit2D (Collider2D other)
		{
			Monster monster = other.gameObject.GetComponent<Monster>();

			if (monster == null){ return;}
			// This mirrors the enemy check in OnTriggerEnter2D, so only monsters that could have
			// been added are looked up.
			if (monster.IsEnemy == false){ return;}

			bool wasInList = this.SlowedMonsters.Remove(monster);

			if (wasInList)
			{
				monster.SlowCount--;	
			}
		}
		
		private IEnumerator SprayAnimateAndRemove()
		{
			float rotation = UnityEngine.Random.Range(-20f, 20f);
			float scaleRate = UnityEngine.Random.Range(0f, 0.15f);
			
			float scale = 1f;
			float life = Lifetime;
			
			float gasAlpha = 1f;

			while(life > 0)
			{
				life -= Time.deltaTime;
				scale += scaleRate * Time.deltaTime;
				// Alpha falls as the scale grows. The largest scaleRate of 0.15 over the default 4
				// seconds gives scale 1.6 and alpha 0.4.
				gasAlpha = 2f - scale;
				this.AirSprite.color = new Color(1f, 1f, 1f, gasAlpha);
				this.AirSprite.transform.rotation *= Quaternion.Euler(new Vector3(0, 0, rotation * Time.deltaTime));
				this.AirSprite.transform.localScale = new Vector3(scale, scale, scale);

				yield return null;
			}

			// Releases the slow on everything still inside, since no exit events arrive for a
			// destroyed cloud; the fading cloud then slows no newcomer and releases no one twice.
			foreach (Monster monster in SlowedMonsters)
			{
				if (monster == null) { continue; }
				monster.SlowCount--;
			}
			SlowedMonsters.Clear();
			GetComponent<Collider2D>().enabled = false;

			float fade = 1f;
			while (fade > 0f)
			{
				fade -= Time.deltaTime;
				FloorSprite.color = new Color(1f, 1f, 1f, fade);
				// The air sprite keeps its last alpha until the fade drops below it. With gasAlpha
				// 0.4, that happens after 0.6 seconds.
				AirSprite.color = new Color(1f, 1f, 1f, fade > gasAlpha ? gasAlpha : fade);
				yield return null;
			}

			GameObject.Destroy(this.gameObject);
		}
	}
}
