// Stand-in for the game's web hosts (not the real service): the leaderboard API's actions over scores kept in
// memory per device_id. Answers are shaped like the game's Leaderboard and SingleLeaderboardResult classes
// (RanklistLeaderboardOrg.cs): status, top9 or record, and rows of name, score (as text) and device_id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WebHosts
{
    public sealed class LeaderboardStore
    {
        private sealed class Row
        {
            public string DeviceId;
            public string Name = string.Empty;
            public int Score;
            public long Reached; // when the score was set: earlier wins a tie
        }

        private readonly Dictionary<string, Row> _rows = new Dictionary<string, Row>(StringComparer.Ordinal);
        private readonly object _lock = new object();
        private long _clock;

        // ac=getTop9 | syncSurvival (device_id, score, name) | updateName (device_id, name) | getDeviceRecord (device_id).
        public string Handle(IDictionary<string, string> args, out int status)
        {
            string action = Arg(args, "ac");
            string deviceId = Arg(args, "device_id");
            lock (_lock)
            {
                if (action == "getTop9")
                {
                    List<Row> top = _rows.Values.OrderByDescending(r => r.Score).ThenBy(r => r.Reached).Take(9).ToList();
                    while (top.Count < 9)
                    {
                        top.Add(new Row { DeviceId = string.Empty });
                    }
                    status = 200;
                    return "{\"status\":\"ok\",\"top9\":" + Rows(top) + "}";
                }
                if (action != "syncSurvival" && action != "updateName" && action != "getDeviceRecord")
                {
                    status = 400;
                    return Error("unknown action");
                }
                if (string.IsNullOrEmpty(deviceId))
                {
                    status = 400;
                    return Error("device_id missing");
                }

                Row row;
                _rows.TryGetValue(deviceId, out row);
                string name = Arg(args, "name");
                if (action == "syncSurvival")
                {
                    int score;
                    if (!int.TryParse(Arg(args, "score"), NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
                    {
                        status = 400;
                        return Error("score missing or not a whole number");
                    }
                    if (row == null)
                    {
                        row = new Row { DeviceId = deviceId, Score = score, Reached = _clock++ };
                        _rows[deviceId] = row;
                    }
                    else if (score > row.Score)
                    {
                        row.Score = score;
                        row.Reached = _clock++;
                    }
                    if (name != null)
                    {
                        row.Name = name;
                    }
                }
                else if (action == "updateName")
                {
                    if (row == null || name == null)
                    {
                        status = row == null ? 404 : 400;
                        return Error(row == null ? "no record for this device" : "name missing");
                    }
                    row.Name = name;
                }

                // getDeviceRecord without a record: an empty array, which the game reads as "none yet".
                status = 200;
                return "{\"status\":\"ok\",\"record\":" + Rows(row == null ? new List<Row>() : new List<Row> { row }) + "}";
            }
        }

        private static string Arg(IDictionary<string, string> args, string key)
        {
            string value;
            return args.TryGetValue(key, out value) ? value : null;
        }

        private static string Error(string message)
        {
            return "{\"status\":" + Quote("error: " + message) + ",\"record\":[]}";
        }

        private static string Rows(List<Row> rows)
        {
            return "[" + string.Join(",", rows.Select(r => "{\"name\":" + Quote(r.Name)
                + ",\"score\":" + Quote(r.Score.ToString(CultureInfo.InvariantCulture))
                + ",\"device_id\":" + Quote(r.DeviceId) + "}")) + "]";
        }

        private static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
