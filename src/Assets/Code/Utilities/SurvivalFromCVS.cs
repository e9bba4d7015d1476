/*
 * Builds wave-based level content from comma-separated text that is either downloaded or cached on
 * the device. UpdateLevelsFromInternet starts two coroutines that fetch the survival and journey
 * sheets and overwrite cache files under the persistent data path. The other Create/Update methods
 * then parse either a blocking download or that cache. CreateSurvivalFromCVS builds a new root
 * object with one Wave child per data row, while UpdateJourneyLevelsFromCSV clears and refills
 * existing level objects. The journey parser uses a JourneyParseState to remember the current
 * target level from row to row, and both parsers map column pairs onto the same six monster slots.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using ColonialDefense;
using UnityEngine;
using GoogleMobileAds.Api;

namespace Assets.Code.Utilities
{
    public class SurvivalFromCVS : MonoBehaviour
    {
        const string SURVIVAL_FILE_URL = "https://files.example/levels/Game%20Modes%20Difficulty%20-%20Survival%20.csv";
        const string JOURNEY_FILE_URL = "https://files.example/levels/Game%20Modes%20Difficulty%20-%20Story%20All.csv";

        /// <summary>
        /// Cache file names, joined to SaveFilePath; the download coroutines write these files and
        /// the local loaders read them.
        /// </summary>
        const string SURVIVAL_FILE_NAME = "SurvivalLevels.csv";
        const string JOURNEY_FILE_NAME = "JourneyLevels.csv";

        private string SaveFilePath
        {
            get
            {
                // Ends with a separator so a bare file name can be appended directly.
                return Application.persistentDataPath + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Indexed in parallel with MonsterSpawnFactors by monster slot 0 to 5, so both need at
        /// least six entries.
        /// </summary>
        public GameObject[] MonsterPrefabs;
        public float[] MonsterSpawnFactors;
        public GameObject[] EditorJournyUpdate;

        public AudioClip SurvivalMusic;
        
		// Use this for initialization
		void Start () 
        {
            // Keeps this component alive across scene loads, so its coroutines and settings
            // outlive the scene that created it.
            DontDestroyOnLoad(gameObject);
		}

        public GameObject CreateSurvivalFromClipboard()
        {
            return null;
        }

        public void UpdateLevelsFromInternet()
        {
            // Both downloads run as independent coroutines, and neither waits for the other.
            StartCoroutine(DownloadSurvival());
            StartCoroutine(DownloadJourney());
        }

        IEnumerator<WWW> DownloadSurvival()
        {

            WWW www = new WWW(SURVIVAL_FILE_URL);

            // Suspends the coroutine until the request finishes.
            yield return www;

            // On a network error the existing cache file is left untouched.
            if (!string.IsNullOrEmpty(www.error))
                yield break;

            FileInfo info = new FileInfo(SaveFilePath + SURVIVAL_FILE_NAME);

            FileStream filestream;
            if (!info.Exists)
                filestream = info.Create();
            else
            {
                // Any old cache is deleted and recreated, so the file holds only the new text.
                info.Delete();
                filestream = info.Create();
            }

            using (StreamWriter writer = new StreamWriter(filestream))
            {
                writer.Write(www.text);

            }
            filestream.Close();
        }

        IEnumerator<WWW> DownloadJourney()
        {
            WWW www = new WWW(JOURNEY_FILE_URL);

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
                yield break;

            FileInfo info = new FileInfo(SaveFilePath + JOURNEY_FILE_NAME);

            FileStream filestream;
            if (!info.Exists)
                filestream = info.Create();
            else
            {
                info.Delete();
                filestream = info.Create();
            }

            using (StreamWriter writer = new StreamWriter(filestream))
            {
                writer.Write(www.text);

            }
            filestream.Close();

        }

        public GameObject CreateSurvivalFromWeb()
        {
            try
            {
                WWW www = new WWW(SURVIVAL_FILE_URL);
                int counts = 0;
                // Blocks the calling thread, polling at most 2500 times with 5 ms sleeps, so it
                // waits roughly 12.5 s before reading whatever the request holds.
                while (!www.isDone && counts++ < 2500)
                {
                    System.Threading.Thread.Sleep(5);
                }

                // Any error, including a parse exception below, yields null instead of a level.
                if (!string.IsNullOrEmpty(www.error))
                    return null;

                return CreateSurvivalFromCVS(www.text);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public GameObject CreateSurvivalFromLocalStore()
        {
            // read file
            try
            {
                FileInfo info = new FileInfo(this.SaveFilePath + SURVIVAL_FILE_NAME);
                // With no cache yet there is nothing to build, and the caller gets null.
                if (!info.Exists)
                    return null;

                string data;
                using (FileStream filestream = info.OpenRead())
                using (StreamReader reader = new StreamReader(filestream))
                {
                    data = reader.ReadToEnd();
                }

                return CreateSurvivalFromCVS(data);

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Rows are split on '\n' only, so a trailing '\r' stays in the last column. Header or
        /// partial rows drop out through the column-count and time checks.
        /// </summary>
        public GameObject CreateSurvivalFromCVS(string csv)
        {
            var rows = csv.Split('\n');
            GameObject survivalRoot = new GameObject("Survival Levels(generated)");
            SurvivalLevel level = survivalRoot.AddComponent<SurvivalLevel>();
            level.LevelMusic = SurvivalMusic;
            // Counts only accepted rows, so skipped rows leave no gaps in the "Wave N" names.
            int waveCounter = 1;
            foreach (string rowData in rows)
            {
                string[] cols = rowData.Split(new string[] { "," }, StringSplitOptions.None);

                if (cols.Length < 16)
                    continue;
                bool parseFailed = false;
                float time;
                // Column 3 holds the wave duration, and a non-numeric value marks the row as a
                // non-data row.
                parseFailed = !float.TryParse(cols[3], NumberStyles.Float, CultureInfo.InvariantCulture, out time);

                if (parseFailed)
                    continue;

                GameObject waveRoot = new GameObject(string.Format("Wave {0}", waveCounter));
                waveRoot.transform.parent = survivalRoot.transform;
                Wave wave = waveRoot.AddComponent<Wave>();
                wave.Duration = time;

                // Columns 4 to 15 form six (chance, direction) pairs. Column 4 pairs with 5 for
                // monster slot 0, and so on up to column 14 with 15 for slot 5.
                int spawnCnt = 4;
                int monsterSpawnCnt = -1;
                for (; spawnCnt < 16; spawnCnt += 2)
                {
                    monsterSpawnCnt++;

                    float monsterChance;
                    parseFailed = !float.TryParse(cols[spawnCnt], NumberStyles.Float, CultureInfo.InvariantCulture, out monsterChance);
                    if (parseFailed)
                        continue;

                    // A blank or zero chance adds no spawner for that monster.
                    if (monsterChance <= 0)
                        continue;

                    WaveSpawn spawn = waveRoot.AddComponent<WaveSpawn>();
                    spawn.Monster = MonsterPrefabs[monsterSpawnCnt];
                    // The sheet value is scaled per monster, e.g. a chance of 0.5 with a factor of
                    // 2 gives 1 spawn per second.
                    spawn.SpawnsPerSecond = monsterChance * MonsterSpawnFactors[monsterSpawnCnt];

                    string sdirection = cols[spawnCnt + 1].ToLower();
                    // "random" or an empty cell enables every side.
                    if (sdirection.Contains("random") || string.IsNullOrEmpty(sdirection))
                    {
                        spawn.Left = true;
                        spawn.Right = true;
                        spawn.Top = true;
                        spawn.Bottom = true;
                    }
                    else
                    {
                        // Matching is by letter, so a cell such as "lt" enables Left and Top
                        // together.
                        if (sdirection.Contains("l"))
                            spawn.Left = true;
                        if (sdirection.Contains("r"))
                            spawn.Right = true;
                        if (sdirection.Contains("t"))
                            spawn.Top = true;
                        if (sdirection.Contains("b"))
                            spawn.Bottom = true;
                    }
                }

                // Each wave is finalised after all its spawners are attached, and the level is
                // finalised after all its waves.
                if (wave != null)
                    wave.PostLoad();

                waveCounter++;
            }
            if (level != null)
                level.PostLoad();
            return survivalRoot;
        }

        public void UpdateJourneyLevelsFromClipboard(GameObject[] baseLevels)
        {
        }

        public void UpdateJourneyFromWeb(GameObject[] baseLevels)
        {
            try{
                WWW www = new WWW(JOURNEY_FILE_URL);
                int counts = 0;
                while (!www.isDone && counts++ < 2500)
                {
                    System.Threading.Thread.Sleep(5);
                }
                // The text is parsed without checking the request's error; any exception is
                // swallowed and leaves the levels as they were.
                this.UpdateJourneyLevelsFromCSV(www.text, baseLevels);
            }catch(Exception ex){
            }
        }

        public void UpdateJourneyFromLocal(GameObject[] baseLevels)
        {
            try{
                FileInfo info = new FileInfo(this.SaveFilePath + JOURNEY_FILE_NAME);
                if (!info.Exists) 
                    return;

                string data;
                using (FileStream filestream = info.OpenRead()){
                    using (StreamReader reader = new StreamReader(filestream)){
                        data = reader.ReadToEnd();
                    }
                }

                this.UpdateJourneyLevelsFromCSV(data, baseLevels);
            }catch(Exception ex){
            }
        }

        public void UpdateJourneyLevelsFromCSV(string csv, GameObject[] baseLevels)
        {
            // Empty lines are dropped here, so the loop below runs until PopStringFromList returns
            // null at the end of the list.
            List<string> rows = csv.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            JourneyParseState state = new JourneyParseState();
            string line;
            while (!string.IsNullOrEmpty(line = this.PopStringFromList(rows)))
            {
                this.ProcessJournyRow(line, baseLevels, state);
            }
        }

        private void ProcessJournyRow(string row, GameObject[] baseLevels, JourneyParseState state)
        {
            string[] cols = row.Split(new string[] { "," }, StringSplitOptions.None);

            // Rows with fewer than 15 columns, such as a lone carriage return, are skipped.
            if (cols.Length < 15)
                return;

            // A row whose second column contains "level" switches the target level instead of
            // adding a wave.
            string levelInfo = cols[1].ToLower();
            if (levelInfo.Contains("level"))
            {
                //Level CONTROLL
                int level = 0;
                // For example "Level 3" becomes "3", which selects baseLevels[2] because level
                // numbers start at 1.
                if (int.TryParse(levelInfo.Replace("level", string.Empty).Replace(" ", string.Empty), out level))
                {
                    state.CurrentLevel = level;
                    GameObject mergeLevel = baseLevels[level-1];
                    state.CurrentModTarget = mergeLevel;
                    // Unity's Destroy takes effect after the current frame, so childCount and the
                    // child indices stay stable during this loop.
                    for (int c = 0; c < mergeLevel.transform.childCount;c++)
                    {
                        Destroy(mergeLevel.transform.GetChild(c).gameObject);
                    }
                }

                return;
            }

            // Wave rows are attached to the level chosen by the most recent level row, so a level
            // row must come before them.
            string wave = cols[1];
            int waveNumber = 0;
            if (!int.TryParse(wave, out waveNumber))
                return;
            string duration = cols[2];
            float waveDuration; 
            if (!float.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out waveDuration))
                return;

            GameObject waveRoot = new GameObject("Wave " + waveNumber, new Type[]{ typeof(Wave) });
            waveRoot.transform.parent = state.CurrentModTarget.transform;
            Wave waveGen = waveRoot.GetComponent<Wave>();
            waveGen.Duration = waveDuration;

            // This layout is shifted one column left of the survival sheet: columns 3 to 14 hold
            // six (chance, direction) pairs for monster slots 0 to 5.
            int spawnCnt = 3;
            int monsterSpawnCnt = -1;
            for (; spawnCnt < 15; spawnCnt += 2)
            {
                monsterSpawnCnt++;

                float monsterChance;
                bool parseFailed = !float.TryParse(cols[spawnCnt], NumberStyles.Float, CultureInfo.InvariantCulture, out monsterChance);
                if (parseFailed)
                    continue;

                if (monsterChance <= 0)
                    continue;

                WaveSpawn spawn = waveRoot.AddComponent<WaveSpawn>();
                spawn.Monster = MonsterPrefabs[monsterSpawnCnt];
                spawn.SpawnsPerSecond = monsterChance * MonsterSpawnFactors[monsterSpawnCnt];

                string sdirection = cols[spawnCnt + 1].ToLower();
                if (sdirection.Contains("random") || string.IsNullOrEmpty(sdirection))
                {
                    spawn.Left = true;
                    spawn.Right = true;
                    spawn.Top = true;
                    spawn.Bottom = true;
                }
                else
                {
                    if (sdirection.Contains("l"))
                        spawn.Left = true;
                    if (sdirection.Contains("r"))
                        spawn.Right = true;
                    if (sdirection.Contains("t"))
                        spawn.Top = true;
                    if (sdirection.Contains("b"))
                        spawn.Bottom = true;
                }
            }
        }

        /// <summary>
        /// Removes and returns the first row, or null once the list is empty; removing from the
        /// front makes each call cost the length of the list.
        /// </summary>
        private string PopStringFromList(List<string> list)
        {
            if (list.Count > 0)
            {
                string row = list[0];
                list.RemoveAt(0);
                return row;
            }

            return null;
        }
    }

    /// <summary>
    /// Carries parse context between rows, because a level row and its wave rows arrive separately.
    /// </summary>
    class JourneyParseState
    {
        public int CurrentLevel;
        public GameObject CurrentModTarget;
    }
}
