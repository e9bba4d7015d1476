/*
 * Keeps the player's lives and their regeneration timer on top of one binary save file.
 * LiveTracker reads its life count and next-life time from
 * PlayerProgressTracker.Instance.PlayerSave when it is first accessed, credits any lives that came
 * due while the game was closed, and writes back through SaveAllData after every change.
 * PlayerProgressTracker loads or creates the save file when it is first accessed, and serializes
 * the whole PlayerProgress object on every save. Both trackers therefore share one object, so
 * touching LiveTracker first also forces the save to load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ColonialDefense
{
    public class LiveTracker
    {
        private const int MAX_LIVES = 5;
        /// <summary>
        /// Float, but cast to int minutes whenever a TimeSpan is built, so 30 gives steps of
        /// exactly 30 minutes.
        /// </summary>
        private const float MinutesPerLife = 30;

        private static LiveTracker _instance;
        /// <summary>
        /// Created lazily on first access, with no locking; the private constructor loads saved
        /// state, so the first read already reflects the time that has passed.
        /// </summary>
        public static LiveTracker Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LiveTracker();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Both events pass the life count after the change.
        /// </summary>
        public event Action<int> OnLifeGained;
        public event Action<int> OnLifeLost;

        public int Lives { get; private set; }

        public int MaxLives { get { return MAX_LIVES; } }

        /// <summary>
        /// Only advanced while Lives is below the maximum; at full lives it keeps whatever value
        /// was last set.
        /// </summary>
        public DateTime TimeOfNextLife { get; private set; }

        /// <summary>
        /// Calls UpdateLives first, so due lives are credited (possibly saving and raising
        /// OnLifeGained) before the remaining time is measured.
        /// </summary>
        public TimeSpan TimeUntillNextLife
        {
            get
            {
                UpdateLives();

                if (Lives == MaxLives)
                {
                    return TimeSpan.Zero;
                }

                return TimeOfNextLife - DateTime.Now;
            }
        }

        /// <summary>
        /// Fraction of the current period already elapsed: with 12 minutes left, (30 - 12) / 30 =
        /// 0.6; at full lives the time left is zero, giving 1.
        /// </summary>
        public float LifeRegenerationPrecentage
        {
            get
            {
                var timeLeft = TimeUntillNextLife.TotalMinutes;

                return ((MinutesPerLife - (float)timeLeft) / MinutesPerLife);
            }
        }

        private LiveTracker()
        {
            Load();
        }

        /// <summary>
        /// Catches up on lives earned since TimeOfNextLife. With 2 lives and the next life due 40
        /// minutes ago, the first pass gives 3 and moves the due time to 10 minutes ago. The second
        /// pass gives 4, with the next life due in 20 minutes, and the loop stops.
        /// </summary>
        private void UpdateLives()
        {
            if (Lives == MAX_LIVES)
            {
                return;
            }

            var gainedALife = false;

            while (DateTime.Now > TimeOfNextLife && Lives < MAX_LIVES)
            {
                Lives++;

                // At the maximum the timer is left alone, because LoseLife restarts it from now
                // when the count drops below full.
                if (Lives != MAX_LIVES)
                {
                    TimeOfNextLife += new TimeSpan(0, (int)MinutesPerLife, 0);
                }

                gainedALife = true;
            }

            // Saves and raises the event once per catch-up, not once per life.
            if (gainedALife)
            {
                Save();

                if (OnLifeGained != null)
                {
                    OnLifeGained(Lives);
                }
            }
        }

        /// <summary>
        /// While IAPManager.Instance.UnlimmitedLives is true, nothing changes and no event fires.
        /// </summary>
        public void LoseLife()
        {
            if (IAPManager.Instance.UnlimmitedLives)
            {
                return;
            }

            if (Lives > 0)
            {
                // Leaving full lives starts a fresh 30-minute timer. Below the maximum, the
                // running timer is kept, so losing another life does not push back the next
                // regeneration.
                if (Lives == MAX_LIVES)
                {
                    TimeOfNextLife = DateTime.Now + new TimeSpan(0, (int)MinutesPerLife, 0);
                }

                Lives--;

                Save();

                if (OnLifeLost != null)
                {
                    OnLifeLost(Lives);
                }
            }
            else
            {
                Debug.Log("Trying to spend a life when we have none, this should never happen");
            }
        }

        /// <summary>
        /// Sets TimeOfNextLife to now, saves, and raises OnLifeGained even if lives were already
        /// full.
        /// </summary>
        public void RefillLives()
        {
            Lives = MAX_LIVES;

            TimeOfNextLife = DateTime.Now;
            Save();

            if (OnLifeGained != null)
            {
                OnLifeGained(Lives);
            }
        }

        public bool HasLives
        {
            get
            {
                return Lives > 0;
            }
        }

        /// <summary>
        /// Runs from the constructor, so reading PlayerProgressTracker.Instance here creates and
        /// loads the save if needed.
        /// </summary>
        private void Load()
        {
            var prog = PlayerProgressTracker.Instance.PlayerSave;

            Lives = prog.CurrentLives;
            TimeOfNextLife = prog.TimeOfNextLife;

            UpdateLives();
        }

        /// <summary>
        /// Copies both values into the shared save object, then rewrites the whole file.
        /// </summary>
        private void Save()
        {
            var prog = PlayerProgressTracker.Instance.PlayerSave;

            prog.CurrentLives = Lives;
            prog.TimeOfNextLife = TimeOfNextLife;

            PlayerProgressTracker.Instance.SaveAllData();
        }
    }

    public class PlayerProgressTracker
    {
        // This is ALWAYS set to latest, and the game will upgrade old versions
        private const int CURRENT_SAVE_VERSION = 1;

        // This is the maximum number of levels that the game is able to handle. This MUST or should match WavesManager.LevelCount
        private const int MAX_LEVELS = 20;

        /// <summary>
        /// Shared with LiveTracker, which writes into it directly; changes reach disk only on the
        /// next SaveAllData.
        /// </summary>
        public PlayerProgress PlayerSave;

        private static PlayerProgressTracker _instance;
        public static PlayerProgressTracker Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayerProgressTracker();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The set of weapon types that UnlockAllWeapons adds.
        /// </summary>
        readonly Type[] _allUnlockTypes = { typeof(LaserWeapon), typeof(BombWeapon), typeof(SprayWeapon), typeof(ShieldWeapon), typeof(TurretWeapon), typeof(LightningWeapon) };

        private PlayerProgressTracker()
        {
            // Set before LoadData, so it is in place before the first BinaryFormatter call.
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

            LoadData();
        }

        /// <summary>
        /// Kept under Unity's persistentDataPath as PlayerSave.bin.
        /// </summary>
        private string SaveFilePath { get { return Application.persistentDataPath + Path.DirectorySeparatorChar + "PlayerSave.bin"; } }

        public void SaveAllData()
        {
            SaveData();
        }

        /// <summary>
        /// When the file is missing, builds a default save and writes it at once: the first level
        /// unlocked, two starting weapons and 5 lives. When the file exists, it is deserialized; an
        /// unreadable file is deleted and the method calls itself, taking the new-file branch.
        /// </summary>
        void LoadData()
        {
            var info = new FileInfo(SaveFilePath);

            if (!info.Exists)
            {
                PlayerSave = new PlayerProgress
                {
                    LastUsedName = "Player",
                    Version = CURRENT_SAVE_VERSION,
                    JourneyLevelRecords = new List<JourneyLevelRecord>(MAX_LEVELS),
                    UnlockedWeaponTypes = new List<Type>
                    {
                        typeof(LaserWeapon),
                        typeof(LightningWeapon),
                    },
                    PurcahsedIAPs = new List<Type>(),

                    TutorialsSeen = new List<int>(),
                    ComboWeaponTutorialsSeen = new List<Type>(),

                    CurrentLives = 5,
                    TimeOfNextLife = DateTime.Now,
                };

                // Fills MAX_LEVELS empty records; the constructor's capacity alone leaves the list
                // empty, and GetLevelRecord indexes into it.
                for (int i = 0; i < MAX_LEVELS; i++)
                {
                    PlayerSave.JourneyLevelRecords.Add(new JourneyLevelRecord());
                }

                PlayerSave.JourneyLevelRecords[0].IsUnlocked = true;

                var saveFile = new FileStream(SaveFilePath, FileMode.Create);

                var formatter = new BinaryFormatter();
                formatter.Serialize(saveFile, PlayerSave);
                saveFile.Close();
            }
            else
            {
                var formatter = new BinaryFormatter();

                using (var saveFile = new FileStream(SaveFilePath, FileMode.Open))
                {
                    PlayerProgress playerSave = null;
                    try
                    {
                        // Any exception, or an object that is not a PlayerProgress, leaves
                        // playerSave null.
                        playerSave = formatter.Deserialize(saveFile) as PlayerProgress;
                    }
                    catch (Exception)
                    {
                    }

                    // An empty or cut-off save can't be read: it is replaced by a new one.
                    if (playerSave == null)
                    {
                        // The stream is closed before Delete so the file can be removed.
                        saveFile.Close();
                        info.Delete();
                        LoadData();
                        return;
                    }

                    // A loaded save can have these lists null; empty lists replace them so callers
                    // can call Contains and Add directly.
                    if (playerSave.UnlockedWeaponTypes == null)
                    {
                        playerSave.UnlockedWeaponTypes = new List<Type>();
                    }

                    if (playerSave.ComboWeaponTutorialsSeen == null)
                    {
                        playerSave.ComboWeaponTutorialsSeen = new List<Type>();
                    }

                    PlayerSave = playerSave;
                }
            }
        }

        /// <summary>
        /// Levels are 1-based: level 1 maps to index 0, while 0, negative numbers or anything above
        /// 20 return null.
        /// </summary>
        public JourneyLevelRecord GetLevelRecord(int level)
        {
            if (level <= 0 || level > MAX_LEVELS)
            {
                // Returning null signifies: This level is not in the system yet
                return null;
            }

            return PlayerSave.JourneyLevelRecords[level - 1];
        }

        void SaveData()
        {
            // FileMode.Create truncates an existing file, so each save replaces the whole file.
            var saveFile = new FileStream(SaveFilePath, FileMode.Create);

            var formatter = new BinaryFormatter();
            formatter.Serialize(saveFile, PlayerSave);
            saveFile.Close();
        }

        // <summary>
        // Unlocks every weapon that the game tracks. NOTE: This should be the same list of types that the challenges and things use
        // </summary>
        public void UnlockAllWeapons()
        {
            // The Contains check keeps duplicates out; a second call adds nothing but still saves.
            var weapons = PlayerSave;

            foreach (var type in _allUnlockTypes)
            {
                if (!weapons.UnlockedWeaponTypes.Contains(type))
                {
                    weapons.UnlockedWeaponTypes.Add(type);
                }
            }

            SaveAllData();
        }
    }
}
