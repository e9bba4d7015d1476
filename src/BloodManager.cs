/*
 * Pools a fixed number of blood splat objects and places them at positions requested during a
 * frame. Start builds the pool by instantiating MaxBloodSplats clones, cycling through
 * BloodPrefabs, and parks each clone inactive on a stack. RequestSplat only queues a position.
 * Update drains the queue once per frame, activating one pooled splat per position and playing one
 * splat sound for the whole batch. Splats come back through Return when their fade ends, which
 * deactivates them and pushes them onto the stack again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ColonialDefense
{
    [RequireComponent(typeof(AudioSource))]
    public class BloodManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so Instance returns null until this component has started.
        /// </summary>
        private static BloodManager _instance;
        public AudioClip[] SplatSounds;
        public GameObject[] BloodPrefabs;
        public int MaxBloodSplats = 30;
        private Stack<BloodSplat> _bloodPrefabStack;
        private List<Vector2> _pendingSplatRequests;

        public float BloodCombineRadius = 3f;
        public float ScalePerAdditonal = 1.3f;
        public int MaxCombines = 1;

        public static BloodManager Instance { get { return _instance; } }

        // Use this for initialization
        void Start()
        {
            _instance = this;
            _pendingSplatRequests = new List<Vector2>(32);
            _bloodPrefabStack = new Stack<BloodSplat>();

            int prefabIndex = 0;
            // Prefabs are handed out in turn: with MaxBloodSplats 30 and three prefabs, the
            // indexes run 0, 1, 2, 0, … and each prefab gets ten clones.
            for (int i = 0; i < MaxBloodSplats; ++i)
            {
                var clone = Instantiate(BloodPrefabs[prefabIndex]) as GameObject;
                var splat = clone.GetComponent<BloodSplat>();
                splat.Setup();
                clone.SetActive(false);
                _bloodPrefabStack.Push(splat);
                ++prefabIndex;
                if (prefabIndex >= BloodPrefabs.Count())
                {
                    prefabIndex = 0;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_pendingSplatRequests.Count == 0)
            {
                return;
            }
            // Both branches play at most one sound and clear the queue; they differ only in
            // whether a loop is needed.
            if (_pendingSplatRequests.Count == 1)
            {
                SpatAtPosition(_pendingSplatRequests[0]);
                PlaySplatSound();
                _pendingSplatRequests.Clear();
                return;
            }
            foreach (var p in _pendingSplatRequests)
            {
                SpatAtPosition(p);
            }
            PlaySplatSound();
            _pendingSplatRequests.Clear();
        }

        private void SpatAtPosition(Vector2 position)
        {
            // When every splat is in use, the request is dropped and the pool does not grow.
            if (_bloodPrefabStack.Count == 0)
            {
                return;
            }
            var splat = _bloodPrefabStack.Pop();
            splat.gameObject.SetActive(true);
            splat.Reset();
            splat.transform.position = position.ToV3();
            splat.transform.rotation = QuaterionExtentions.Random2D();
        }

        private void PlaySplatSound()
        {
            if (!AppSettings.Instance.PlaySoundFx)
            {
                return;
            }
            if (SplatSounds.Length == 0) return;
            int soundIndex = UnityEngine.Random.Range(0, SplatSounds.Length);
            audio.clip = SplatSounds[soundIndex];
            audio.Play();
        }

        public void Return(BloodSplat splat)
        {
            splat.gameObject.SetActive(false);
            _bloodPrefabStack.Push(splat);
        }

        /// <summary>
        /// Only queues the position: the splat appears on the next Update, and all requests made in
        /// one frame share a single sound.
        /// </summary>
        public void RequestSplat(Vector2 position)
        {
            _pendingSplatRequests.Add(position);
        }
    }
}
