/*
 * Plays survival runs and checks the leaderboard and my-record screens, whose data comes over the
 * web. Each test starts a WebServer serving the sheets folder and points the default web proxy at
 * it, then Dispose restores the old proxy and stops the server. WaitFor polls the show text until
 * an answer arrives. Survive taps kills up to a score, waits for the name field and types a name.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ColonialDefense;
using UnityEngine;
using WebHosts;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 14 typed into the player, with the web hosts' stand-in behind the proxy setting.</summary>
    public class LeaderboardMenuTests : IDisposable
    {
        private readonly IWebProxy _oldProxy = WebRequest.DefaultWebProxy;
        private readonly WebServer _server = new WebServer(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sheets"));

        public LeaderboardMenuTests()
        {
            // The server is started before the proxy points at it, so the first request finds it
            // listening.
            _server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _server.Port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _oldProxy;
            _server.Dispose();
        }

        // Answers come on threads: frames run, with real time between them, until the text shows.
        private static void WaitFor(GamePlayer.Player p, string text)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // Polls for up to ten real seconds, sleeping 20 ms and advancing 0.1 of game time each
            // round. The final assert prints the show if the text never came.
            while (!p.Execute("show").Contains(text) && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
                p.Execute("wait 0.1");
            }
            Assert.Contains(text, p.Execute("show"));
        }

        /// <summary>A survival run from the menu: taps kills up to the score, then the vehicle falls and the name is typed.</summary>
        private static string Survive(GamePlayer.Player p, int score)
        {
            PlayerHarness.StartSurvival(p);
            p.Execute("wait 5");
            while (ScoreManager.Instance.Score < score)
            {
                // Taps the first living monster, or (9, 9) off screen when none lives, so time
                // still moves on until one arrives.
                Vector3 m = MonsterManager.Instance.LivingMonsters.Select(x => x.transform.position).DefaultIfEmpty(new Vector3(9f, 9f, 0f)).First();
                p.Execute(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", m.x, m.y));
                p.Execute("wait 0.2");
            }
            // Up to 60 waits of 2 seconds for the vehicle to fall and the name field to appear.
            for (int i = 0; i < 60 && !p.Execute("show").Contains("input NameInput"); i++)
            {
                p.Execute("wait 2");
            }
            p.Execute("type NameInput Alice");
            return p.Execute("show");
        }

        [Fact]
        public void TheRunsScoreShowsInLeaderboardAndMyRecordAndALowerRunIsNoNewBest()
        {
            var p = PlayerHarness.Start();
            p.Execute("press MyRecord");
            WaitFor(p, "MyRecordText: \"no record\"");

            // The first run to 30 is a new best and sets the recorded score. The second run to 10
            // is not a new best.
            Assert.Contains("NewBestText: \"New best!\"", Survive(p, 30));
            int best = ScoreManager.Instance.Score;
            p.Execute("press Menu");
            Assert.DoesNotContain("New best!", Survive(p, 10));
            p.Execute("press Menu");

            p.Execute("press Leaderboard");
            WaitFor(p, "Rank1: \"1. Alice " + best + "\"");
            // Rank 9 shows an empty name and 0, so ranks beyond the saved entries are filled with
            // blanks.
            Assert.Contains("Rank9: \"9.  0\"", p.Execute("show"));
            p.Execute("press MyRecord");
            WaitFor(p, "MyRecordText: \"My record: Alice " + best + "\"");
        }
    }
}
