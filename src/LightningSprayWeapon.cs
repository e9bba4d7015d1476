/*
 * This spray weapon's clouds are lightning clouds. A coroutine started in Start wakes every
 * TimeBetweenLighting seconds. It keeps the rain sound going while any cloud exists and strikes
 * one random cloud that contains monsters. Starting or stopping the rain fades the AudioSource
 * over about a second. A request made during a fade is dropped, but _isRaining stays unchanged, so
 * the next tick asks again.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ColonialDefense
{
	[RequireComponent(typeof(AudioSource))]
	public class LightningSprayWeapon : SprayWeapon, IWeaponCombo
	{
		public float TimeBetweenLighting;

		private List<LightningSpray> _spraysWithMonsters;

		private bool _isRaining;

		public AudioClip RainSound;
		private AudioSource _rainSouce;
		private bool _isFading;

		private Type[] _comboTypes;

		public Type[] ComboParts
		{
			get
			{
				if (_comboTypes == null)
				{
					_comboTypes = new Type[] {typeof(LightningWeapon), typeof(SprayWeapon)};
				}
				return _comboTypes;
			}
		}

		protected override void Start()
		{
			base.Start();
			_rainSouce = GetComponent<AudioSource>();
			// The list is reused and cleared on every tick instead of being reallocated.
			_spraysWithMonsters = new List<LightningSpray>(8);

			StartCoroutine(LightningTick());
		}

		private void StartRain()
		{
			if (_isFading){ return;}
			_isRaining = true;
			_rainSouce.Play();

			StartCoroutine(FadeRainSound(1f));
		}

		private void StopRain()
		{
			if (_isFading){ return;}
			_isRaining = false;

			StartCoroutine(FadeRainSound(0f));
		}

		private IEnumerator FadeRainSound(float volumeTarget)
		{
			_isFading = true;

			// The fade starts from the current volume. factor reaches 1 after one second of
			// frames, so the Lerp lands on the target and the loop ends.
			float volume = _rainSouce.volume;
			float volumeStart = volume;

			float factor = 0;

			while (Math.Abs(volume - volumeTarget) > 0.001f)
			{
				factor += Time.deltaTime;
				factor = Mathf.Clamp01(factor);
				volume = Mathf.Lerp(volumeStart, volumeTarget, factor);
				_rainSouce.volume = volume;
				yield return null;
			}

			// Only a fade to silence stops playback; a fade up leaves the source playing.
			if (volume <= 0.01f)
			{
				_rainSouce.Stop();
			}

			_isFading = false;
		}

		private IEnumerator LightningTick()
		{
			while (true)
			{  
				yield return new WaitForSeconds(TimeBetweenLighting);

				if (CurrentSprays.Count == 0)
				{
					if (_isRaining)
					{ 
						StopRain();
					}
					continue;
				}
				else
				{
					if (_isRaining == false)
					{ 
						StartRain();
					}
				}
				
				_spraysWithMonsters.Clear();
				foreach (Spray spray in this.CurrentSprays)
				{
					// This expects every cloud made from SprayPrefab to carry a LightningSpray
					// component.
					LightningSpray cloud = spray as LightningSpray;
					
					if (cloud.ContainedMonsters > 0)
					{
						_spraysWithMonsters.Add(cloud);
					}
				}
				
				if (_spraysWithMonsters.Count == 0){ continue;}
				
				// The integer Range excludes its maximum, so any index from 0 to Count - 1 can be
				// chosen.
				LightningSpray cloudToFire = _spraysWithMonsters[UnityEngine.Random.Range(0, _spraysWithMonsters.Count)];
				cloudToFire.FireLightning();
			}
		}
	}
}
