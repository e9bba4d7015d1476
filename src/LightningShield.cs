/*
 * A shield that, after the base hit handling, spawns a lightning prefab at its own position and
 * aims its ChainLightning at the monster that hit it.
 */
namespace ColonialDefense
{
    using UnityEngine;
	public class LightningShield : Shield
	{
        public GameObject LightningPrefab;

	    public override void OnHit(Monster monster)
		{
            base.OnHit(monster);

		    var spawnedLightning = Instantiate(this.LightningPrefab, this.transform.position, Quaternion.identity) as GameObject;
		    var chainLightning = spawnedLightning.GetComponentInChildren<ChainLightning>();
            chainLightning.AttackTarget(monster);
		}
	}
}
