/*
 * Data shapes for leaderboard responses: a status with the top entries, and a status with a single
 * player's records.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    public class Leaderboard
    {
        

        public string status { get; set; }

        /// <summary>
        /// Entries keep the order of the response; each score is held as text.
        /// </summary>
        public LeaderboardEntry[] top9 { get; set; }

       
    }

    public class LeaderboardEntry
    { 
        public string name { get; set; }

        public string score { get; set; }

        public string device_id { get; set; }
    }

    public class SingleLeaderboardResult
    {
        public string status { get; set; }

        public LeaderboardEntry[] record { get; set; }
    }
}
