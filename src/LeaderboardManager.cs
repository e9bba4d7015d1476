using System;
using System.Collections;
using System.IO;
using System.Net;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ColonialDefense {
    public class LeaderboardManager {
        /// <summary>
        /// Base endpoint; every call appends a query string that starts with ?ac=.
        /// </summary>
        private const string LEEADERBOARD_API_ADDRESS = "http://leaderboard.example/api/webservice.php";
        /// <summary>
        /// Zero until GetMyRecordProcedure parses a server record or SetNewHighscoreForPlayer sets
        /// it locally.
        /// </summary>
        private int _myBestScore;
		#region Events
		public event Action<Leaderboard> OnLeaderboardUpdated;
		#endregion
        #region Getters
        public int MyBestScore {
            get {
                return _myBestScore;
            }
        }
        #endregion
        #region Singleton
        static LeaderboardManager _instance;
		LeaderboardManager() {
		}

		public static LeaderboardManager Instance {
			get {
				if ( _instance == null ) {
					_instance = new LeaderboardManager();
				}
				return _instance;
			}
		}
		#endregion
        #region Public Data
        public Leaderboard CurrentLeaderboard { get; private set; }
		#endregion
        #region PublicAPI
        /// <summary>
        /// This identifier is the player key sent with every request.
        /// </summary>
        public string GetDeviceID() {
			return SystemInfo.deviceUniqueIdentifier;
		}
        #region SINGLE RECORD API CALLS
        /// <summary>
        /// Yielding the WWW suspends the coroutine until the download ends. On error nothing is
        /// stored or raised, so CurrentLeaderboard keeps its previous value and no subscriber is
        /// called.
        /// </summary>
        private IEnumerator FetchLeaderBoard(string url) {
			var www = new WWW(url);
			yield return www;

			if ( string.IsNullOrEmpty(www.error) ) {
				CurrentLeaderboard = JsonMapper.ToObject<Leaderboard>(www.text);
				if ( OnLeaderboardUpdated != null )
					OnLeaderboardUpdated(CurrentLeaderboard);
			}
		}
        #endregion

        #region LEADERBOARD READ API
        /// <summary>
        /// Setting the event to null first drops every earlier subscriber, so only the latest
        /// callback receives the result. It fires after the coroutine finishes, and only on
        /// success. GameController.Instance must exist to host the coroutine.
        /// </summary>
        public void FetchCurrentLeaderboardNew(Action<Leaderboard> callback) {
            OnLeaderboardUpdated = null;
            OnLeaderboardUpdated += callback;
            var device_id = GetDeviceID();
			var args = string.Format("?ac=getTop9&device_id={0}", device_id);
			GameController.Instance.StartCoroutine(FetchLeaderBoard(LEEADERBOARD_API_ADDRESS + args));
        }

        [Obsolete]
		public Leaderboard FetchCurrentLeaderboard() {
			var device_id = GetDeviceID();
			var args = string.Format("?ac=getTop9&device_id={0}", device_id);
			string text;
			try {
				WebRequest request = WebRequest.Create(LEEADERBOARD_API_ADDRESS + args);
				using ( Stream stream = request.GetResponse().GetResponseStream() ) {
					using ( var reader = new StreamReader(stream) ) {
						text = reader.ReadToEnd();
					}
				}
			} catch ( Exception ) {
				return null;
			}
			CurrentLeaderboard = JsonMapper.ToObject<Leaderboard>(text);
			foreach ( var entry in CurrentLeaderboard.top9 ) {
				
			}
			if ( OnLeaderboardUpdated != null )
				OnLeaderboardUpdated(CurrentLeaderboard);

			return CurrentLeaderboard;
		}
		#endregion
        #region LEADERBOARD WRITE API
        /// <summary>
        /// Sends two blocking requests: syncSurvival sends the score, then updateName sends the
        /// name again. Only the name is URL-escaped; the score and device id are inserted as they
        /// are. The 5-second timeout applies to the first request only. Any exception skips the
        /// remaining step and is caught here, so the caller sees no error.
        /// </summary>
        public void UploadNewScore(string playerName, int score) {
			var device_id = GetDeviceID();
			var args = string.Format("?ac=syncSurvival&device_id={0}&score={1}&name={2}", device_id, score, WWW.EscapeURL(playerName));
			var request = WebRequest.Create(LEEADERBOARD_API_ADDRESS + args);
			request.Timeout = 5 * 1000;
			try {
				string text;
				using ( Stream stream = request.GetResponse().GetResponseStream() ) {
					using ( var reader = new StreamReader(stream) ) {
						text = reader.ReadToEnd();
					}
				}

				// Reached only if the score request did not throw.
				args = string.Format("?ac=updateName&device_id={0}&name={1}", device_id, WWW.EscapeURL(playerName));
				request = WebRequest.Create(LEEADERBOARD_API_ADDRESS + args);
				using ( Stream stream = request.GetResponse().GetResponseStream() ) {
					using ( var reader = new StreamReader(stream) ) {
						text = reader.ReadToEnd();
					}
				}
			} catch ( Exception ) {
			}
		}

        /// <summary>
        /// Returns at once and reports no result back to the caller.
        /// </summary>
        public void UploadNewScoreNew(string playerName, int score) {
            GameController.Instance.StartCoroutine(UploadNewScoreProcedure(playerName, score));
        }

        /// <summary>
        /// Unlike the blocking form, the name update is sent even when syncSurvival failed, because
        /// an error only decides whether readout is assigned.
        /// </summary>
        IEnumerator UploadNewScoreProcedure(string playerName, int score) {
            var device_id = GetDeviceID();
            var args = string.Format("?ac=syncSurvival&device_id={0}&score={1}&name={2}", device_id, score, WWW.EscapeURL(playerName));
            var url = LEEADERBOARD_API_ADDRESS + args;
            var request = new WWW(url);
            yield return request;

            string readout = null;
            if ( string.IsNullOrEmpty(request.error) ) {
                readout = request.text;
            }

            args = string.Format("?ac=updateName&device_id={0}&name={1}", device_id, WWW.EscapeURL(playerName));
            url = LEEADERBOARD_API_ADDRESS + args;
            request = new WWW(url);
            yield return request;

            if ( string.IsNullOrEmpty(request.error) ) {
                readout = request.text;
            }

        }
        #endregion

        #endregion
        #region my record

        #region BLOCKING
        /// <summary>
        /// Blocking. Returns null on a network exception or when the record array is empty,
        /// otherwise the first entry. It does not update _myBestScore.
        /// </summary>
        public LeaderboardEntry GetMyRecord() {
            var device_id = GetDeviceID();
            var args = string.Format("?ac=getDeviceRecord&device_id={0}", device_id);
            WebRequest request = WebRequest.Create(LEEADERBOARD_API_ADDRESS + args);

            string text;
            try {
                using ( Stream stream = request.GetResponse().GetResponseStream() ) {
                    using ( var reader = new StreamReader(stream) ) {
                        text = reader.ReadToEnd();
                    }
                }
            } catch ( Exception ) {
                return null;
            }

            var jsonParsed = JsonMapper.ToObject<SingleLeaderboardResult>(text);
            if ( jsonParsed.record.Length > 0 ) {
                return jsonParsed.record[ 0 ];
            }
            return null;
        }
        #endregion
        #region NONBLOCKING
        public void GetMyRecordNew(Action<LeaderboardEntry> getMyRecordCallback) {
            GameController.Instance.StartCoroutine(GetMyRecordProcedure(getMyRecordCallback));
        }

        /// <summary>
        /// The callback, if given, gets null on a transport error or an empty record array,
        /// otherwise the first record. Each of these paths invokes it once.
        /// </summary>
        IEnumerator GetMyRecordProcedure(Action<LeaderboardEntry> getMyRecordCallback) {
            var device_id = GetDeviceID();
            var args = string.Format("?ac=getDeviceRecord&device_id={0}", device_id);

            var request = new WWW(LEEADERBOARD_API_ADDRESS + args);
            yield return request;

            if ( !string.IsNullOrEmpty(request.error) ) {
                if ( getMyRecordCallback != null ) {
                    getMyRecordCallback(null);
                }
                yield break;
            }

            var json = request.text;
            var result = JsonMapper.ToObject<SingleLeaderboardResult>(json);
            if ( result.record.Length > 0 ) {
                var myRecord = result.record[ 0 ];
                // The score arrives as a string. TryParse writes 0 when it is not an integer, so
                // "1200" gives 1200 and "abc" gives 0.
                int.TryParse(myRecord.score, out _myBestScore);
                if ( getMyRecordCallback != null ) {
                    getMyRecordCallback(myRecord);
                }
                yield break;
            }

            if ( getMyRecordCallback != null ) {
                getMyRecordCallback(null);
            }
        }
		#endregion

        /// <summary>
        /// Overwrites the cached score with no comparison and no server call, so a lower score
        /// replaces a higher one.
        /// </summary>
        public void SetNewHighscoreForPlayer(int score) {
            _myBestScore = score;
        }
		#endregion
    }
}
