/*
 * Runs a level's waves in order. Each wave lasts its Duration in seconds, and Update counts it
 * down, reports progress to the wave UI and advances to the next wave. Spawn speed comes from the
 * current level's WaveCurve and WispCurve, sampled at that progress. After the last wave, the
 * level waits until no monsters are alive and then tells GameController. ScalingWave speeds up a
 * wave each time it is started again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ColonialDefense
{
	public class Level : MonoBehaviour 
	{
		public List<Wave> Waves;
		public AudioClip LevelMusic;

		protected Wave _currentWave;
		protected float _timeLeftInWave;

		public event Action AllWavesFinished;
		public event Action<int> WaveStarted;
		public event Action<int> WaveEnded;
		public event Action OnLevelHalfway;
		
		protected int _currentWaveNumber;
		
		protected WaveUIController _waveUIController;
		
		public static Level Instance;

		public SpecialWeaponBase WeaponUnlocked;
		public Background LevelBackground;

		private bool _hasHitHalfway = false;
		public int[] StarTiers;

		private bool _isSurvival;

		public LevelTutorial TutorialPrefab;

		void Awake()
		{
			Instance = this;
			_hasHitHalfway = false;
			_waveUIController = GameObject.FindObjectOfType<WaveUIController>();
			// Waves are gathered here and again in PostLoad so that the list reflects the child
			// objects present at that time.
			FindWaves();
		}
		
		public void PostLoad()
		{
			FindWaves();
		}
		
		public virtual void StartLevel(bool isSurvival = false)
		{
			_isSurvival = isSurvival;
			_currentWaveNumber = 0;
			
			AudioUtilities.PlayMusic(LevelMusic);
			// ShuffleBGM picks the next track whenever the music ends.
			AudioUtilities.Instance.OnBGMEnd += ShuffleBGM;
			
			AdvanceWave();
		}

		/// <summary>
		/// When there are fewer than two clips, there may be no different clip to draw, so the old
		/// clip replays. Otherwise clips are drawn at random until one differs from the clip that
		/// just ended. The handler then adds itself to OnBGMEnd again, the same way StartLevel adds
		/// it for the first track.
		/// </summary>
		void ShuffleBGM(AudioClip oldClip) {
			if (AudioUtilities.Instance.BGMSoundtrack.Length < 2) {
				AudioUtilities.PlayMusic(oldClip);
				return;
			}

			AudioClip newClip = oldClip;
			while (newClip == oldClip) {
				newClip = AudioUtilities.Instance.BGMSoundtrack[UnityEngine.Random.Range(0, AudioUtilities.Instance.BGMSoundtrack.Length)];
			}
			AudioUtilities.PlayMusic(newClip);
			AudioUtilities.Instance.OnBGMEnd += ShuffleBGM;
		}

		void OnDestroy() {
			if (AudioUtilities.Instance != null)
				AudioUtilities.Instance.OnBGMEnd -= ShuffleBGM;
		}
		
		protected bool _hasStarted;

		private void Update()
		{
			// Nothing happens until LevelController has a current level.
			if(!_hasStarted)
				if(LevelController.CurrentLevel == null)
					return;
			
			if(_currentWave == null)
				return;
			
			_timeLeftInWave -= Time.deltaTime;
			// Progress runs from 0 to 1 across a wave. For example, with Duration 15 and 5 s gone,
			// _timeLeftInWave is 10 and progress is 1 − 10/15 ≈ 0.33.
			var progress = 1 - (_timeLeftInWave / _currentWave.Duration);
			_waveUIController.WaveProgress = progress;
			
			if(_timeLeftInWave <= 0f)
			{
				_waveUIController.PulseWaveText();
				AdvanceWave();
			}
			// AdvanceWave clears _currentWave after the last wave, so this check is needed again.
			if(_currentWave == null)
				return;
			
			var curve = LevelController.CurrentLevel.WaveCurve;
			var multiplier = curve.Evaluate(progress);
			
			var wispCurve = LevelController.CurrentLevel.WispCurve;
			var wispMultiplier = wispCurve.Evaluate(progress);
			
			_currentWave.UpdateWave(multiplier * Time.deltaTime, wispMultiplier * Time.deltaTime);
		}

        public void StopLevel()
        {
            // Stop the level
            _currentWave = null;
            // Stopping all coroutines also cancels any pending WaitForAllMonstersToBeDead.
            StopAllCoroutines();
        }
		
		protected virtual void AdvanceWave()
		{
			// _currentWaveNumber is 1-based, and a value past Waves.Count means every wave is
			// done.
			_currentWaveNumber ++;
			if(_currentWaveNumber > Waves.Count) // End of waves, end of level
			{
				_currentWave = null;
				StartCoroutine(WaitForAllMonstersToBeDead());
			}
			else // Not the end of the wave, continue onwards
			{
				// The integer division sets the halfway point. With 5 waves, 5/2 is 2, so
				// OnLevelHalfway fires once, when wave 3 starts.
				if (_currentWaveNumber > Waves.Count/ 2 && !_hasHitHalfway) {
					Debug.Log ("Reached halfway");
					_hasHitHalfway = true;
					if(OnLevelHalfway != null)
						OnLevelHalfway();
				}
				
				_currentWave = Waves[_currentWaveNumber - 1];
				_currentWave.StartWave(LevelController.CurrentLevel);
				_timeLeftInWave = _currentWave.Duration;
				_waveUIController.CurrentWave = _currentWaveNumber;
			}
		}

		protected virtual void FindWaves() {
			var components = GetComponentsInChildren<Wave>();
			// Child waves are sorted by the number left after "Wave" is removed from their names,
			// so "Wave10" comes after "Wave2". Any other name makes int.Parse throw.
			Waves = components.OrderBy(w => int.Parse(w.name.Replace("Wave", string.Empty))).ToList();
			
			if(_waveUIController)
				_waveUIController.MaxWave = Waves.Count;
		}
		
		IEnumerator WaitForAllMonstersToBeDead()
		{
			while(MonsterManager.Instance.LivingMonsterCount > 0)
			{
				yield return null;
			}
			
			GameController.Instance.OnWavesOverAndMonstersDead();
		}
	}

	class ScalingWave : Wave {
		private int _currentScalingWave;
		private float _currentScalingFactor;

		/// <summary>
		/// The scaling factor is 1 + 0.5 × the number of earlier starts, so it is 1.0, then 1.5,
		/// then 2.0 and so on. Both spawn deltas are multiplied by it, which makes spawn timers
		/// fill faster on each repeat.
		/// </summary>
		public override void StartWave(LevelController level) {
			_currentScalingFactor = 1 + (_currentScalingWave * 0.5f);
			base.StartWave(level);
			_currentScalingWave++;
		}

		public override void UpdateWave(float deltaT, float wispDeltaT) {
			base.UpdateWave(_currentScalingFactor * deltaT, _currentScalingFactor * wispDeltaT);
		}
	}
}
