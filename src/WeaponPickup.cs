/*
 * Spawns a weapon pickup that grows and fades in while it picks a weapon type the player has not
 * yet unlocked and shows that weapon's sprite. If every weapon is already unlocked, the pickup
 * removes itself.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class WeaponPickup : MonoBehaviour
{
	public Sprite[] WeaponSprites;
	
	public AnimationCurve ScaleCurve;
	public AnimationCurve AlphaCurve;

	public AudioClip[] DropSounds;

	public Type WeaponType { get; private set; }
	
	/// <summary>
	/// Order matters: each type's index selects the sprite at the same index in WeaponSprites.
	/// </summary>
	private readonly Type[] WeaponTypeToSprite = 
		{			
			typeof(ColonialDefense.LaserWeapon), 
			typeof(ColonialDefense.LightningWeapon),
			typeof(ColonialDefense.TurretWeapon), 
			typeof(ColonialDefense.SprayWeapon), 
			typeof(ColonialDefense.BombWeapon), 
			typeof(ColonialDefense.ShieldWeapon)
		};

	private void Start()
	{
		StartCoroutine(SpawnAnimation());
        OnDrop();
	}

	public void OnDrop()
	{
        ColonialDefense.PlayerProgress save = ColonialDefense.PlayerProgressTracker.Instance.PlayerSave;
        List<Type> unlockedTypes = save.UnlockedWeaponTypes;
        // Starts from all six weapon types and removes each unlocked one, leaving only the types
        // the player still lacks.
        List<Type> possibleTypes = WeaponTypeToSprite.ToList();
        foreach (Type type in unlockedTypes)
        {
            possibleTypes.Remove(type);
        }

        if (possibleTypes.Count == 0)
        {
            // Player has unlocked every weapon.
            Debug.Log("No valid pickup types");
            // Destroying the object also ends the spawn animation started in Start, and no drop
            // sound plays.
            Destroy(gameObject);
            return;
        }

		ColonialDefense.AudioUtilities.PlayRandom(DropSounds, 1f);
        // Integer Random.Range excludes the upper bound, so each remaining type is equally likely.
        // With 2 left, the index is 0 or 1.
        WeaponType = possibleTypes[Random.Range(0, possibleTypes.Count)];
        Debug.Log("dropping as :" + WeaponType.ToString());
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        for (int i = 0; i < WeaponTypeToSprite.Length; ++i)
        {
            Type type = WeaponTypeToSprite[i];
            if (type == WeaponType)
            {
                renderer.sprite = WeaponSprites[i];
                break;
            }
        }

    }

	private IEnumerator SpawnAnimation()
	{
		float time = 0f;
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		// Curve time runs at twice real time, so the loop lasts about 0.375 s until time passes
		// 0.75. The scale read from the curve is multiplied by 1.5.
		while (time <= 0.75f)
		{
			time += Time.deltaTime * 2f;
			float alpha = AlphaCurve.Evaluate(time);
			float scale = ScaleCurve.Evaluate(time);
			sr.color = new Color(1f, 1f, 1f, alpha);
			scale *= 1.5f;
			Vector3 scaleVector = new Vector3(scale, scale, scale);
			transform.localScale = scaleVector;
			yield return null;
		}

		// Snaps to full opacity and the final 1.5 scale, since the last step overshoots 0.75 on
		// the curves.
		sr.color = new Color(1f, 1f, 1f, 1f);
		transform.localScale = Vector3.one * 1.5f;
	}
}
