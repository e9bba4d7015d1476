/*
 * A laser beam stretched between two pillar objects. Nothing updates until Setup supplies the
 * pillars. While inactive, it re-fits its transform between them every frame and colours itself by
 * whether the placement is valid. Activate sets a lifetime and a kill budget from the beam length.
 * While active, it kills each vulnerable monster crossing the line until time or kills run out,
 * then destroys itself and both pillars.
 */
using UnityEngine;

namespace ColonialDefense
{
	public class SprayLaserWall : MonoBehaviour
	{
		public GameObject PillarA;
		public GameObject PillarB;

		public float DurationForBaseLength = 25f;
		public float BaseLazerLength = 9f;

		public float MinimumWallDistance = 5f;
		public float Duration = 6f;

		public int MaxKills = 16;
		public int MinKills = 10;

		private int _remainingKills;
		private float _lifetime;

		public bool IsPlacementOk
		{ get; private set; }

		public Color PlaceOkColor;
		public Color PlaceBadColor;
		public Color ColorOn;
		private SpriteRenderer _sprite;

		private bool _isSetup;
		private bool _isActive;

		private void Start()
		{
			_sprite = GetComponent<SpriteRenderer>();
			_lifetime = Duration;
			// ComputeTransform reads both pillars, so Setup must already have been called, as
			// LaserSprayWeapon does right after Instantiate.
			ComputeTransform();
		}

		public void Setup(GameObject pillarA, GameObject pillarB)
		{
			PillarA = pillarA;
			PillarB = pillarB;
			_isSetup = true;
		}

		public void Activate()
		{
			_sprite.color = ColorOn;
			_isActive = true;

			float distance = Vector3.Distance(PillarA.transform.position, PillarB.transform.position);

			// Shorter beams last longer, up to a cap. With the defaults, a 4.5 unit beam would get
			// 50 seconds and is capped to 25, while an 18 unit beam gets 12.5 seconds.
			float distanceFactor = BaseLazerLength/distance;

			float duration = DurationForBaseLength * distanceFactor;

			_lifetime = Mathf.Min(DurationForBaseLength, duration);

			float killFactor = distance / BaseLazerLength;
			killFactor = Mathf.Clamp(killFactor, 1f, 2f);
			// The factor is clamped to 1 to 2 and shifted to 0 to 1. The budget falls linearly
			// from MaxKills at BaseLazerLength or shorter to MinKills at twice that length.
			killFactor -= 1;

			// For a 13.5 unit beam the factor is 0.5, and Lerp(16, 10, 0.5) gives 13 kills; the
			// cast truncates any fraction.
			_remainingKills = (int)Mathf.Lerp(MaxKills, MinKills, killFactor);

		}

		public void  SetPlacementColor(bool canPlace)
		{
			_sprite.color = canPlace ? PlaceOkColor : PlaceBadColor;
		}

		private void Update()
		{
			if (!_isSetup) { return; }

			if (_isActive)
			{
				BurnMonsters();
				_lifetime -= Time.deltaTime;

				if (_lifetime <= 0)
				{
					Destroy(PillarA);
					Destroy(PillarB);
					Destroy(this.gameObject);
				}
			}
			else
			{
				ComputeTransform();
				this.IsPlacementOk = ValidateCurrentPlacement();
				SetPlacementColor(IsPlacementOk);
			}
		}

		private void BurnMonsters()
		{
			// This finds every monster-layer collider on the segment between the pillars in this
			// frame.
			RaycastHit2D[] monsters = Physics2D.LinecastAll(PillarA.transform.position, PillarB.transform.position, LayerMasks.Monster);
			
			foreach (RaycastHit2D monsterRaycast in monsters)
			{
				Monster monster = monsterRaycast.transform.GetComponent<Monster>();
				
				if (monster == null){ continue; }
				if (monster.IsInvulnerable){ continue; }
				
				// The kill is done by setting Health directly rather than by dealing damage.
				monster.Health = -1;
				
				_remainingKills--;
				
				if (_remainingKills <= 0)
				{
					Destroy(PillarA);
					Destroy(PillarB);
					Destroy(this.gameObject);
					// Returning stops processing the remaining hits once the budget is spent.
					return;
				}
			}
		}

		private bool ValidateCurrentPlacement()
		{
			Vector3 pillarAPosition = PillarA.transform.position;
			Vector3 pillarBPosition = PillarB.transform.position;

			// With the defaults, pillars less than 5 units apart are rejected.
			if (Vector3.Distance(pillarAPosition, pillarBPosition) < MinimumWallDistance)
			{
				return false;
			}

			// Check to see if it hits a tower...
			RaycastHit2D[] towers = Physics2D.LinecastAll(pillarAPosition, pillarBPosition, LayerMasks.Vehicle);

			// Any vehicle collider crossing the line makes the placement invalid.
			return  (towers.Length == 0);
		}

		public void ComputeTransform()
		{
			Vector3 posA = PillarA.transform.position;
			Vector3 posB = PillarB.transform.position;
			
			Vector3 center = (posA + posB)*0.5f;

			float dist = Vector3.Distance(posA, posB);
			// The x scale is the length divided by BaseLazerLength, so an 18 unit span gives an x
			// scale of 2.
			float scaleFactor = dist / BaseLazerLength;

            Vector3 aToB = posB - posA; // compute vector from posA to posB
            // The angle turns the local x axis to point from A to B, so the beam lies along the
            // pillars.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(aToB.y, aToB.x);
            Quaternion lookRotation = Quaternion.Euler(0, 0, angle);
						
			this.transform.position = center;
            this.transform.rotation = lookRotation;
			this.transform.localScale = new Vector3(scaleFactor, 1.0f, 1.0f);
		}
	}
}
