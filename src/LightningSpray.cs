/*
 * This cloud variant of Spray slows enemy monsters that enter it but deals no damage over time,
 * because SprayTick is empty. Its only harm comes when the weapon calls FireLightning, which plays
 * a random sound and spawns the lightning prefab at the cloud. ContainedMonsters lets the weapon
 * pick only clouds that hold monsters. Its animation drifts and grows more slowly than the base
 * cloud, and it fades only the air sprite.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ColonialDefense
{
	public class LightningSpray : Spray
	{
		public GameObject LightingPrefab;
		public AudioClip[] LightingSounds;

		public int ContainedMonsters
		{
			get { return SlowedMonsters.Count; }
		}

		private void Start()
		{
			// Unlike Spray's Start, this one chooses no random floor or air sprite; it only
			// randomizes the rotations.
			SlowedMonsters = new List<Monster>();
			
			this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
			AirSprite.transform.rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
			
			StartCoroutine(this.SprayAnimateAndRemove());
		}

		public void FireLightning()
		{
			AudioUtilities.PlayRandom(LightingSounds, 1f);
			// The strike spawns at the cloud's centre with no rotation.
			Instantiate(LightingPrefab, this.transform.position, Quaternion.identity);
		}

		public override void SprayTick(int dotID)
		{
		}

		public override void OnTriggerEnter2D (Collider2D other)
		{
			Monster monster = other.gameObject.GetComponent<Monster>();
			
			if (monster == null){ return;}
			if (monster.IsEnemy == false){ return;}

			if (SlowedMonsters.Contains(monster)) {return;}

			SlowedMonsters.Add(monster);
			// SlowCount is a counter, so overlapping clouds stack. Each increment is paired with
			// one decrement, either on exit or when the cloud ends.
			monster.SlowCount++;
		}
		
		public override void OnTriggerExit2D (Collider2D other)
		{
			Monster monster = other.gameObject.GetComponent<Monster>();
			
			if (monster == null){ return;}

			// No enemy check is needed here: Remove only succeeds for monsters that were added,
			// and those passed the check on entry.
			bool wasInList = SlowedMonsters.Remove(monster);
			
			if (wasInList){
				monster.SlowCount--;	
			}
		}
		
		private IEnumerator SprayAnimateAndRemove()
		{
			float rotation = UnityEngine.Random.Range(-5f, 5f);
			float scaleRate = UnityEngine.Random.Range(0f, 0.075f);
			
			float scale = 1f;
			float life = Lifetime;
			
			float gasAlpha = 1f;
			
			while(life > 0)
			{
				life -= Time.deltaTime;
				scale += scaleRate * Time.deltaTime;
				// Alpha falls as the cloud grows. The largest scaleRate of 0.075 over the default
				// 4 second lifetime gives scale 1.3 and alpha 0.7.
				gasAlpha = 2f - scale;
				this.AirSprite.color = new Color(1f, 1f, 1f, gasAlpha);
				this.AirSprite.transform.rotation *= Quaternion.Euler(new Vector3(0, 0, rotation * Time.deltaTime));
				this.AirSprite.transform.localScale = new Vector3(scale, scale, scale);
				
				yield return null;
			}

			// Releases the slow on every monster still inside before fading, so SlowCount is
			// balanced even without exit events; the fading cloud then slows no newcomer.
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
				// The cloud fades over one second but never gets brighter than the alpha it had at
				// the end of its life.
				AirSprite.color = new Color(1f, 1f, 1f, fade > gasAlpha ? gasAlpha : fade);
				yield return null;
			}
			
			GameObject.Destroy(this.gameObject);
		}
	}
}
