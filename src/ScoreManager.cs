/*
 * Keeps score and gems for a level. Each enemy death adds its BaseScore and opens a combo, or
 * extends one that is already open. 1.5 s after the first kill, the combo pays bonus points and
 * gems. Tap kills also drop a gem every KillsPerGem kills, and after the level's halfway event a
 * single special weapon can drop. Score and Gems push their values to ScoreUIController, which
 * Start finds. This means Start must run before anything changes them. At the end of a level the
 * score is checked against the saved highscore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColonialDefense
{
	public class ScoreManager : MonoBehaviour 
	{
		public bool GemCapEnabled;
		public int KillsPerGem = 4;
		private int _killsSinceLastGem;
		public int MaxGems = 50; 
		
		public GameObject GemPrefab;
		public GameObject SpecialWeaponDropPrefab;

		public AudioClip GemPickupSound;
		
		public event Action<int> OnGemCountChanged;
		public event Action<GameObject> OnGemDropped;
		
		
		private ScoreUIController _scoreUI;
		
		private Combo _currentCombo;
		private bool _canDropSpecialWeapon;
		
		/// <summary>
		/// BaseScore counts only kill points and BonusScore counts only combo points. Score is
		/// their sum.
		/// </summary>
		public int BaseScore { get; private set; }
		public int BonusScore { get; private set; }
		
		private int _score;
		public int Score
		{
			get
			{
				return _score;
			}
			private set
			{
				_score = value;				
				_scoreUI.Score = value;
			}
		}
		
		private int _gems;
		public int Gems
		{
			get
			{
				return _gems;
			}
			private set
			{
				int newGemCount = value;
			    if (_gems != newGemCount)
				{
		            // The new count is clamped to 0 from below, and to MaxGems from above when
		            // GemCapEnabled is set. For example, with 48 gems and a cap of 50, adding 5
		            // stores 50.
		            if (newGemCount > MaxGems && GemCapEnabled)
		            {
		                newGemCount = MaxGems;
		            }
		            if (newGemCount < 0)
		                newGemCount = 0;
		            
					int gemDifference = value - _gems;
					
					_scoreUI.ShowCrystalChangePositiveOnly (gemDifference);
					if(OnGemCountChanged != null)
						OnGemCountChanged(newGemCount);
				}
				_gems = newGemCount;
				_scoreUI.Crystals = newGemCount;
			}
		}
		
		/// <summary>
		/// Returns false and changes nothing when there aren't enough gems.
		/// </summary>
		public bool SpendGems(int gems)
		{
			if(_gems < gems)
				return false;
			
			Gems -= gems;
			
			return true;
		}
		
		public void GrabGem()
		{
			AudioUtilities.Play(GemPickupSound);
			Gems++;
		}

		public void ModifyGems(int gems) {
			Gems += gems;
		}
		
		private static ScoreManager _instance;
		public static ScoreManager Instance
		{
			get
			{
				return _instance;
			}
		}
		
		private void OnEnable()
		{
			// If a ScoreManager already exists, a second one destroys its own GameObject and
			// leaves the first in place.
			if(_instance != null)
			{
				Debug.LogError("More than one score manager, destroying second");
				Destroy(gameObject);
				return;
			}
			
			_instance = this;
		}
		
		// Use this for initialization
		void Start () 
		{
			_scoreUI = GameObject.FindObjectOfType<ScoreUIController>();
			MonsterManager.Instance.OnMonsterDeath += OnMonsterDeath;
		}

		/// <summary>
		/// Level doesn't subscribe this itself, so BindHalfway must be called for the special
		/// weapon drop to become possible.
		/// </summary>
		public void BindHalfway(Level level) {
			level.OnLevelHalfway += OnHalfway;
		}

		
		/// <summary>
		/// Checks every 0.1 s until Level.Instance exists, then subscribes once and stops.
		/// </summary>
		IEnumerator DelayedBind() {
			while (true) {
				var level = Level.Instance;
				if (level) {
					level.OnLevelHalfway += OnHalfway;
					Debug.Log("Bound Event");
					yield break;
				}
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		private void OnHalfway() {
			Debug.Log ("Can now drop speical");
			_canDropSpecialWeapon = true;
		}
		
		private void OnMonsterDeath(Monster monster)
		{
			if(monster.IsEnemy)
			{
				Score += monster.BaseScore;
				BaseScore += monster.BaseScore;
				
				// The first kill opens a combo. Kills made during the next 1.5 s are added to the
				// same combo.
				if(_currentCombo == null)
				{
					_currentCombo = new Combo();
					StartCoroutine(ScoreComboDelayed());
				}
				_currentCombo.AddKill();
			}
		}

		public void OnTapKill(Vector3 killPosition)
		{
			_killsSinceLastGem++;
			
			// The kill counter wraps every KillsPerGem tap kills. With 4, the 4th, 8th and later
			// multiples drop a gem.
			if(_killsSinceLastGem >= KillsPerGem)
			{
				_killsSinceLastGem = 0;

				var gemItem = Instantiate(GemPrefab, killPosition, Quaternion.identity) as GameObject;
				if(OnGemDropped != null)
					OnGemDropped(gemItem);
			}
			else
			{
				// A special weapon drops only on a tap kill that doesn't drop a gem.
				// DropSpecialWeapon clears the flag, so after each halfway event there is at most
				// one drop.
				if(_canDropSpecialWeapon)
				{
					Debug.Log ("Dropping special weapon");
					DropSpecialWeapon(killPosition);
				}
			}
			
			// Tap kills count toward a combo's gems only while a combo is open.
			if(_currentCombo != null)
				_currentCombo.AddTapKill();
		}
		
		private void DropSpecialWeapon(Vector3 position)
		{
			_canDropSpecialWeapon = false;
			var weaponDrop = Instantiate(SpecialWeaponDropPrefab, position, Quaternion.identity) as GameObject;
			var weaponPickup = weaponDrop.GetComponent<WeaponPickup>();
		}
		
		private IEnumerator ScoreComboDelayed()
		{
			yield return new WaitForSeconds(1.5f);
			
			// After scoring, the combo is set to null, so the next enemy kill opens a fresh one.
			var stage = _currentCombo.GetComboStage();
			Score += stage.Points;
			BonusScore += stage.Points;
			Gems += stage.Gems;
			
			_currentCombo = null;
		}
		
		public HighScoreResults EndOfJourneyLevel(int levelNumber, Level level)
		{
			var results = new HighScoreResults
			{
				BaseScore = BaseScore,
				BonusScore = BonusScore,
				TotalScore = Score
			};
			
			bool dataChanged = false;
			
			var levelRecord = PlayerProgressTracker.Instance.GetLevelRecord(levelNumber);
			// The comparison is strict, so equalling the saved highscore doesn't count, and data
			// is saved only when the highscore is beaten.
			results.IsHighscore = Score > levelRecord.Highscore;
			if(results.IsHighscore)
			{
				dataChanged = true;
				levelRecord.Highscore = Score;
			}
			
			if(dataChanged)
			{
				PlayerProgressTracker.Instance.SaveAllData();
			}
			
			return results;
		}
	}

	/// <summary>
	/// Counts the kills and tap kills in one combo and maps the counts to a payout. Points come
	/// from the kill count and gems come from the tap kill count.
	/// </summary>
	internal class Combo
	{
		private int _comboKills;
		private int _comboTapKills;
		private List<ComboStage> _comboStages;

        public Combo()
        {
            // Thresholds must stay in ascending order, because GetComboStage keeps the last stage
            // that matches.
            _comboStages = new List<ComboStage> 
				{ 
                    new ComboStage { Kills = 3, Points = 150 }, 
                    new ComboStage { Kills = 5, Gems = 1, Points = 500 }, 
                    new ComboStage { Kills = 10, Gems = 2, Points = 1000 }, 
                    new ComboStage { Kills = 15, Gems = 3, Points = 2500 }, 
                    new ComboStage { Kills = 20, Gems = 4, Points = 5000 }, 
                    new ComboStage { Kills = 25, Gems = 5, Points = 10000 } 
                };
        }
		
		public void AddKill()
		{
			_comboKills ++;
		}
		
		public void AddTapKill()
		{
			_comboTapKills++;
		}
		
		/// <summary>
		/// Each loop keeps the highest stage reached. For example, with 12 kills and 6 tap kills,
		/// points come from the 10-kill stage (1000) and gems from the 5-kill stage (1). With fewer
		/// than 3 kills, the result is an empty stage.
		/// </summary>
		public ComboStage GetComboStage()
		{
			var returnStage = new ComboStage();
			var gemStage = new ComboStage();
			foreach(var stage in _comboStages)
			{
				if(_comboKills >= stage.Kills)
				{
					returnStage = stage;
				}
			}
			foreach(var stage in _comboStages)
			{
				if(_comboTapKills >= stage.Kills)
				{
					gemStage = stage;
				}
			}
			returnStage.Gems = gemStage.Gems;
			
			return returnStage;
		}
		
		public void ResetCombo()
		{
			_comboKills = 0;
		}
	}
	
	public class HighScoreResults
	{
		public bool IsHighscore;
		public float OldStars;
		public float NewStars;
		
		public int TotalScore;
		public int BaseScore;
		public int BonusScore;
	}
}
