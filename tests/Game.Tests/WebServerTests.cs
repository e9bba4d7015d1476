/*
 * Starts a WebServer with port 0 and sheet files from the test run's base directory, then routes
 * WebRequest.DefaultWebProxy to the port it reports. This sends the game's leaderboard and sheet
 * requests to that server. Each test gets its own temporary folder as
 * Application.persistentDataPath. Dispose restores the previous proxy, disposes the server and
 * deletes the folder. Answers arrive on other threads, so StepUntil steps engine frames until a
 * flag set by a callback, or a file on disk, shows the result.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Assets.Code.Utilities;
using ColonialDefense;
using UnityEngine;
using WebHosts;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's own web calls, pointed through the proxy setting at the web hosts' stand-in.
    /// </summary>
    public class WebServerTests : IDisposable
    {
        private readonly WebServer _server;
        /// <summary>
        /// Captured at construction so Dispose can restore the process-wide default.
        /// </summary>
        private readonly IWebProxy _oldProxy = WebRequest.DefaultWebProxy;
        /// <summary>
        /// A new GUID makes the folder name unique to each test instance.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "webserver-tests-" + Guid.NewGuid().ToString("N"));

        public WebServerTests()
        {
            Engine.Reset();
            Directory.CreateDirectory(_dataFolder);
            Application.persistentDataPath = _dataFolder;
            // Port 0 is passed in, and the port actually in use is read back from Port below.
            _server = new WebServer(0, SheetFolder);
            _server.Start();
            // DefaultWebProxy is process-wide, so every request that uses the default proxy goes
            // to the local server until Dispose.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _server.Port);
        }

        public void Dispose()
        {
            Engine.Reset();
            WebRequest.DefaultWebProxy = _oldProxy;
            _server.Dispose();
            // The recursive delete removes everything the tests saved there.
            Directory.Delete(_dataFolder, true);
        }

        private static string SheetFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sheets"); }
        }

        // The fetches run on threads: frames are stepped until done, for at most ten seconds of real time.
        private static void StepUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The condition is checked before each frame, and each pass sleeps 5 ms so the fetch
            // threads get time to run.
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Engine.Step();
                Thread.Sleep(5);
            }
            // The condition is checked once more so that a timeout fails with this message.
            Assert.True(done(), "no answer within ten seconds");
        }

        private static LeaderboardEntry MyRecord()
        {
            LeaderboardEntry mine = null;
            bool answered = false;
            // The callback may deliver null, so answered distinguishes an empty answer from no
            // answer yet.
            LeaderboardManager.Instance.GetMyRecordNew(entry => { mine = entry; answered = true; });
            StepUntil(() => answered);
            return mine;
        }

        [Fact]
        public void UploadedScoreComesBackAsMyRecordAndFirstOfTheTopNine()
        {
            GameController controller = new GameObject("GameController").AddComponent<GameController>();
            controller.JournyLevels = new GameObject[0];
            LeaderboardManager board = LeaderboardManager.Instance;
            // The device ID the leaderboard sends, compared below with what comes back.
            string device = board.GetDeviceID();

            board.UploadNewScoreNew("Ann Lee & Co", 420);
            LeaderboardEntry mine = null;
            // The upload finishes in the background, so MyRecord is repeated until it returns a
            // record rather than null.
            StepUntil(() => (mine = MyRecord()) != null);
            Assert.Equal(new[] { "Ann Lee & Co", "420", device }, new[] { mine.name, mine.score, mine.device_id });
            Assert.Equal(420, board.MyBestScore);

            // A lower score keeps the best and renames; the top nine is read as the end screen reads it.
            board.UploadNewScore("Ann & Bo", 100);
            // The record takes the newer name while the score stays at the best, 420.
            Assert.Equal(new[] { "Ann & Bo", "420" }, new[] { board.GetMyRecord().name, board.GetMyRecord().score });
#pragma warning disable CS0612 // obsolete, yet it is the call GameController makes
            Leaderboard top = board.FetchCurrentLeaderboard();
#pragma warning restore CS0612
            // The list has nine entries, and the ninth one here has score "0".
            Assert.Equal(9, top.top9.Length);
            Assert.Equal(new[] { "Ann & Bo", "420", device }, new[] { top.top9[0].name, top.top9[0].score, top.top9[0].device_id });
            Assert.Equal("0", top.top9[8].score);
        }

        [Fact]
        public void SurvivalLevelIsBuiltFromTheDownloadedSheet()
        {
            SurvivalFromCVS loader = new GameObject("SurvivalFromCVS").AddComponent<SurvivalFromCVS>();
            string[] kinds = { "Roach", "Snake", "Digger", "Leaper", "Wisp", "Friendly" };
            loader.MonsterPrefabs = kinds.Select(kind => Engine.MakePrefab(new GameObject(kind))).ToArray();
            // One factor per kind, in the same order as MonsterPrefabs.
            loader.MonsterSpawnFactors = new[] { 1f, 2f, 1f, 1f, 1f, 1f };

            // Downloads both sheets into the data folder, and the saved survival file must have
            // the same text as the served sheet.
            loader.UpdateLevelsFromInternet();
            string survival = Path.Combine(_dataFolder, "SurvivalLevels.csv");
            StepUntil(() => File.Exists(survival) && File.Exists(Path.Combine(_dataFolder, "JourneyLevels.csv")));
            Assert.Equal(File.ReadAllText(Path.Combine(SheetFolder, "Game Modes Difficulty - Survival .csv")), File.ReadAllText(survival));

            string[] waves =
            {
                "Wave 1 20s: Roach 0.5 LRTB",
                "Wave 2 20s: Roach 0.8 LR, Snake 0.4 TB",
                "Wave 3 25s: Roach 1 LRTB, Snake 0.8 LRTB",
                "Wave 4 25s: Roach 1 LR, Snake 1 LRTB, Digger 0.2 B",
                "Wave 5 30s: Roach 1.2 LRTB, Snake 1.2 TB, Digger 0.3 LRTB",
            };
            // The level is built from the file saved on disk, and each wave is compared as a line
            // produced by Describe.
            Assert.Equal(waves, loader.CreateSurvivalFromLocalStore().GetComponent<SurvivalLevel>().Waves.Select(Describe).ToArray());

            // A device that writes decimals with a comma reads the sheet's dots alike.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, and the original culture is restored in finally
            // for the tests that follow.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(waves, loader.CreateSurvivalFromLocalStore().GetComponent<SurvivalLevel>().Waves.Select(Describe).ToArray());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static string Describe(Wave wave)
        {
            // Invariant formatting writes 0.5 as "0.5" here too, and the edge flags always appear
            // in the fixed order L, R, T, B.
            return wave.name + " " + wave.Duration.ToString(CultureInfo.InvariantCulture) + "s: " + string.Join(", ", wave.Spawns.Select(s =>
                s.Monster.name + " " + s.SpawnsPerSecond.ToString(CultureInfo.InvariantCulture) + " "
                + (s.Left ? "L" : "") + (s.Right ? "R" : "") + (s.Top ? "T" : "") + (s.Bottom ? "B" : "")));
        }
    }
}
