/*
 * Plays a level's waves in order and then keeps looping its last LastWavesToRepeat waves without
 * end, so the level never runs out of waves. Before the level starts, those last waves are
 * replaced by ScalingWave components. Each time one of them starts again, its spawns run 0.5×
 * faster than the time before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ColonialDefense
{
	public class SurvivalLevel : Level
	{	
		public int LastWavesToRepeat = 4;
		private Wave _lastWave;

		void Update()
		{
			if(!_hasStarted)
				if(LevelController.CurrentLevel == null)
					return;

			if(_currentWave == null)
				return;

			_timeLeftInWave -= Time.deltaTime;
			var progress = 1 - (_timeLeftInWave / _currentWave.Duration);
			_waveUIController.WaveProgress = progress;

			if(_timeLeftInWave <= 0f)
			{
				_waveUIController.PulseWaveText();
				AdvanceWave();
			}
			if(_currentWave == null)
				return;

			var curve = LevelController.CurrentLevel.WaveCurve;
			var multiplier = curve.Evaluate(progress);

			var wispCurve = LevelController.CurrentLevel.WispCurve;
			var wispMultiplier = wispCurve.Evaluate(progress);

			_currentWave.UpdateWave(multiplier * Time.deltaTime, wispMultiplier * Time.deltaTime);
		}

		/// <summary>
		/// Only clears the current wave, which makes Update return early. Running coroutines are
		/// left alone.
		/// </summary>
		public void StopLevel()
		{
			// Stop the level
			_currentWave = null;
		}
		
		public override void StartLevel(bool isSurvival = false)
		{
			// The last waves must become ScalingWave before any wave starts, so that the list
			// holds the components that will count their repeats.
			UpdateLastWaves();
			base.StartLevel(isSurvival);
		}
		
		void AdvanceWave()
		{
			_currentWaveNumber ++;
			if(_currentWaveNumber > Waves.Count) // End of waves, end of level
			{
				// Steps back to the start of the repeated block. For example, with 10 waves and 4
				// to repeat, the number after wave 10 is 11 − 4 = 7, so waves 7 to 10 cycle.
				_currentWaveNumber -= LastWavesToRepeat;
				_currentWave = Waves[_currentWaveNumber - 1];
				_currentWave.StartWave(LevelController.CurrentLevel);
				_timeLeftInWave = _currentWave.Duration;
				_waveUIController.CurrentWave = _currentWaveNumber;
			}
			else // Not the end of the wave, continue onwards
			{
				_currentWave = Waves[_currentWaveNumber - 1];
				_currentWave.StartWave(LevelController.CurrentLevel);
				_timeLeftInWave = _currentWave.Duration;
				_waveUIController.CurrentWave = _currentWaveNumber;
			}
		}
		
		protected override void FindWaves() {
			var components = GetComponentsInChildren<Wave>();
			Waves = components.OrderBy(w => int.Parse(w.name.Replace("Wave", string.Empty))).ToList();

			if(_waveUIController)
				_waveUIController.MaxWave = Waves.Count;
		}
		
		void UpdateLastWaves() {
			// LastWavesToRepeat must not exceed Waves.Count, or the start index is negative.
			for (var i = Waves.Count - LastWavesToRepeat; i < Waves.Count; i++) {
				var go = Waves[i].gameObject;
				var oldWave = go.GetComponent<Wave>();
				// The new component takes over the old wave's Duration and spawn list. The old
				// Wave component is destroyed at the end of the frame.
				var newWave = go.AddComponent<ScalingWave>();

				newWave.Duration = oldWave.Duration;
				newWave.Spawns = oldWave.Spawns;
				
				Waves[i] = newWave;
				
				Destroy(oldWave);
			}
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
}
