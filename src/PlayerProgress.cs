/*
 * Serializable records of a player's progress: one JourneyLevelRecord per level with score, stars,
 * star progress and unlock state, and a PlayerProgress holding those records alongside unlocked
 * weapon and purchase types, seen tutorials, lives and the best survival score. Both classes hold
 * data only, with no behavior.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace ColonialDefense
{

    [Serializable]
    public class JourneyLevelRecord
    {
        public int Highscore;
        public int Stars;
        public float StarProgress;
        public bool IsUnlocked;

    }
    [Serializable]
    public class PlayerProgress
    {
        /// <summary>
        /// Every new instance starts at 1.
        /// </summary>
        public int Version = 1;
        public List<JourneyLevelRecord> JourneyLevelRecords;

        public List<Type> UnlockedWeaponTypes;

        public List<Type> ComboWeaponTutorialsSeen;

        public List<int> TutorialsSeen;

        public bool HasSeenSurvivalTutorial;

        public string LastUsedName;

        public int CurrentLives;

        public DateTime TimeOfNextLife;

        public int BestSurvivalScore;

        public List<Type> PurcahsedIAPs;

        public bool HasCompletedFirstLevelTutorial;
        public int FirstLevelTutorialState;



    }

}
