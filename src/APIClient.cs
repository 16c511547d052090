/*
 * Wraps the score server's REST API for a Unity scene that uses the Oculus Platform. Start makes
 * the first APIClient the singleton, reads the logged-in Oculus user and then fetches the mission
 * list into a static cache. The public methods build server requests and turn the BSON replies
 * into APIScore lists for callbacks. Score queries by mission and score posts both look missions
 * up in that cache by a 1-based index. Every request goes through the nested APIRequest, which
 * runs a UnityWebRequest coroutine on the singleton and reports either the parsed reply or an
 * APIError.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using MongoDB.Bson;
using Oculus.Platform;
using Oculus.Platform.Models;

public class APIClient : MonoBehaviour
{
    /// <summary>
    /// Set by the first Start to run. APIRequest starts its coroutines on this object, so Get and
    /// Post need an APIClient that has already started.
    /// </summary>
    public static APIClient Instance = null;

    /// <summary>
    /// Read once from the API_URI environment variable, with a literal fallback. Endpoints are
    /// appended to it directly, so each one starts with "/".
    /// </summary>
    protected static readonly string URI = Environment.GetEnvironmentVariable("API_URI") ?? "http://203.0.113.10:3000";
    /// <summary>
    /// Filled only by the /missions reply in Start and null until then. While it is null,
    /// GetScoresForMission and PostScore reject every index.
    /// </summary>
    protected static List<APIMission> Missions = null;
    
    public void Start()
    {
        // A second APIClient destroys its own GameObject, so the first one keeps running the
        // requests and holds the mission cache.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        //otherwise set the instance to the current object
        Instance = this;
        
        // Initialisation de l'API des plateformes Oculus
        Core.Initialize();
        Request.RunCallbacks();
        
        // Récupération des données en cours de l'utilisateur
        Users.GetLoggedInUser().OnComplete(msg=>
        {
            // On a platform error nothing is stored and /missions is not requested, so Missions
            // stays null and the mission-based calls report "Mission index out of range".
            if (msg.IsError)
            {
                // Erreur API plateforme
                return;
            }
            // Sauvegarde de l'ID et du nom depuis l'API plateforme
            GlobalController.OculusId = msg.Data.ID.ToString();
            // OculusId is the numeric user ID turned into a string. OculusName is the user's
            // Oculus username, and it is later sent to the server and used by GenerateHash.
            GlobalController.OculusName = msg.Data.OculusID;

            // Récupèration de la liste des missions
            APIRequest.Get("/missions", 
            (BsonDocument Rep) => 
            {
                Debug.Log("Mission get");
                // Each reply replaces the list, and entries keep the server's order. Mission index
                // n in the public methods therefore means the n-th mission of this reply.
                Missions = new List<APIMission>();
                // Expects {"missions":[{"_id":string,"name":string},...]}. The As* accessors throw
                // if a field has another BSON type.
                BsonArray Array = Rep.GetValue("missions").AsBsonArray;
                
                foreach (BsonValue val in Array)
                {
                    Missions.Add(new APIMission
                    {
                        LocalId = val.AsBsonDocument.GetValue("_id").AsString,
                        Name = val.AsBsonDocument.GetValue("name").AsString   
                    });
                }
            },
            (APIError err )=>
            {
                // On failure this only logs the user and the error, so Missions stays null.
                Debug.Log("Id=" + GlobalController.OculusId);
                Debug.Log("Name=" + GlobalController.OculusName);
                Debug.Log(err.ToString());
            });
        });
    }

    /**
    * Permet de récupérer les scores d'un utilisateur, utilise l'ID
    *   pour récupérer les scores.
    */
    public static void GetScoresForLocalUser(
        Action<List<APIScore>> onCompletion, 
        Action<APIError> onError = null)
    {
        // The ID is appended to the path without escaping. It must already be set, because
        // APIRequest rejects the placeholder ID "0".
        APIRequest.Get("/scores/user/" + GlobalController.OculusId, 
        (BsonDocument Rep) =>
        {
            List<APIScore> Scores = new List<APIScore>();

            // Each score entry must hold nested user.oculus_name and mission.name, an Int32 points
            // value and createdAt as a string.
            BsonArray Array = Rep.GetValue("scores").AsBsonArray;
            foreach (BsonValue val in Array)
            {
                Scores.Add(new APIScore
                {
                    PlayerName = val.AsBsonDocument.GetValue("user").AsBsonDocument.GetValue("oculus_name").AsString,
                    MissionName = val.AsBsonDocument.GetValue("mission").AsBsonDocument.GetValue("name").AsString,
                    Points = val.AsBsonDocument.GetValue("points").AsInt32,
                    Timestamp = val.AsBsonDocument.GetValue("createdAt").AsString
                });
            }
            // An empty scores array still calls onCompletion, with an empty list.
            onCompletion(Scores);
        }, 
        (APIError error) => 
        {
            // onError is optional, and a failure is dropped silently when none is given.
            if (onError != null)
            {
                onError(error);
            }
        }); 
    }

    /**
    * Permet de récupérer les scores d'une mission, index est l'index
    *   dans la liste des missions conservée.
    */
    public static void GetScoresForMission(
        int missionIndex, 
        Action<List<APIScore>> onCompletion, 
        Action<APIError> onError = null)
    {
        // missionIndex is 1-based. With 3 cached missions, 1 to 3 select Missions[0] to
        // Missions[2], while 0 or 4 are reported synchronously as a value error and no request is
        // sent.
        if (Missions == null || missionIndex-1 < 0 || missionIndex - 1 >= Missions.Count)
        {
            if (onError != null)
            {
                onError(new APIError
                {
                    isHttpError = false,
                    isNetworkError = false,
                    isValueError = true,
                    message = "Mission index out of range"
                });
            }
            return;
        }
 
        // LocalId holds the mission's server "_id", which is the key used in the score routes.
        string localId = Missions[missionIndex-1].LocalId;
 
        APIRequest.Get("/scores/mission/" + localId, 
        (BsonDocument Rep) =>
        {
            List<APIScore> Scores = new List<APIScore>();

            BsonArray Array = Rep.GetValue("scores").AsBsonArray;
            foreach (BsonValue val in Array)
            {
                Scores.Add(new APIScore
                {
                    PlayerName = val.AsBsonDocument.GetValue("user").AsBsonDocument.GetValue("oculus_name").AsString,
                    MissionName = val.AsBsonDocument.GetValue("mission").AsBsonDocument.GetValue("name").AsString,
                    Points = val.AsBsonDocument.GetValue("points").AsInt32,
                    Timestamp = val.AsBsonDocument.GetValue("createdAt").AsString
                });
            }
            onCompletion(Scores);
        }, 
        (APIError error) => 
        {
            if (onError != null)
            {
                onError(error);
            }
        }); 
    }

    /// <summary>
    /// Builds the "hash" field that PostScore sends with each score. It concatenates fixed slices
    /// of the IDs and name with padded points remainders and letter and digit counts, then mirrors
    /// every digit and ASCII letter. oculusId and oculusName need at least 2 characters and
    /// missionId at least 4, or Substring throws ArgumentOutOfRangeException.
    /// </summary>
    private static string GenerateHash(
        string oculusId, 
        string oculusName, 
        string missionId, 
        int points)
    {
        string hash = string.Empty;
        hash += oculusId.Substring(0, 2);
        hash += oculusName.Substring(0, 2);
        hash += missionId.Substring(missionId.Length - 4);
        // points % 1019 is zero-padded to four digits, for example 1500 % 1019 = 481, which
        // becomes "0481".
        string pts = (points % 1019).ToString();
        switch (pts.Length)
        {
            case 1:
                pts = "000" + pts;
                break;
            case 2:
                pts = "00" + pts;
                break;
            case 3:
                pts = "0" + pts;
                break;
        }
        hash += pts;
        hash += oculusName.Substring(oculusName.Length - 2);
        hash += missionId.Substring(0, 4);
        hash += oculusId.Substring(oculusId.Length - 2);
        // The second remainder is padded by repeating it around zeros. 1500 % 239 = 66 becomes
        // "66"+"0"+"66" = "66066", 5 becomes "5005", and a three-digit remainder stays as it is.
        pts = (points % 239).ToString();
        switch (pts.Length)
        {
            case 1:
                pts = pts + "00" + pts;
                break;
            case 2:
                pts = pts + "0" + pts;
                break;
        }
        hash += pts;
        // Every character that is not a digit counts toward nbAlpha, not only letters.
        int nbAlpha = 0;
        int nbNum = 0;
        string nba = string.Empty;
        string nbn = string.Empty;
        for (int i = 0; i < hash.Length; i++)
        {
            if (Char.IsDigit(hash[i]))
            {
                nbNum++;
                continue;
            }
            nbAlpha++;
        }
        nba = nbAlpha.ToString();
        nbn = nbNum.ToString();
        // Both counts are padded to two digits, for example 7 becomes "07". A count of 100 or more
        // is kept at three digits.
        if (nba.Length == 1)
        {
            nba = "0" + nba;
        }
        if (nbn.Length == 1)
        {
            nbn = "0" + nbn;
        }
        hash += nba;
        hash += nbn;
        string hash2 = string.Empty;
        char[] test = new char[1];
        // Mirrors each character within its range: a digit d becomes 9−d ('4'→'5'), uppercase A↔Z,
        // lowercase a↔z ('b'→'y'). Any character outside these three groups is not copied to
        // hash2.
        for (int i = 0; i < hash.Length; i++)
        {
            test[0] = hash[i];
            if (Char.IsDigit(test[0]))
            {
                hash2 += (Convert.ToChar (-((System.Text.Encoding.ASCII.GetBytes (test))[0] - 48) + 57)).ToString();
                continue;
            }
            if (Char.IsUpper(test[0]))
            {
                hash2 += (Convert.ToChar (-((System.Text.Encoding.ASCII.GetBytes (test))[0] - 65) + 90)).ToString();
                continue;
            }
            if (Char.IsLower(test[0]))
            {
                hash2 += (Convert.ToChar (-((System.Text.Encoding.ASCII.GetBytes (test))[0] - 97) + 122)).ToString();
                continue;
            }
        }
        return hash2;
    }

    public static void PostScore(
        int missionIndex,
        int points, 
        Action<List<APIScore>, int> onCompletion, 
        Action<APIError> onError = null)
    {
        // Same 1-based index check as GetScoresForMission. An invalid index or an empty cache
        // returns before any body is built.
        if (Missions == null || missionIndex-1 < 0 || missionIndex - 1 >= Missions.Count)
        {
            if (onError != null)
            {
                onError(new APIError
                {
                    isHttpError = false,
                    isNetworkError = false,
                    isValueError = true,
                    message = "Mission index out of range"
                });
            }
            return;
        }
        
        string endpoint = "/score";
        // The body carries the user's ID and name, the mission's server ID, the raw points and the
        // derived hash. The hash uses exactly the same values, so it matches the other fields.
        BsonDocument data = new BsonDocument();
        data.Add("oculus_id", GlobalController.OculusId);
        data.Add("oculus_name", GlobalController.OculusName);
        data.Add("mission", Missions[missionIndex - 1].LocalId);
        data.Add("points", points);
        data.Add("hash", GenerateHash(GlobalController.OculusId, 
            GlobalController.OculusName, 
            Missions[missionIndex-1].LocalId, 
            points));
        // The reply must hold a "scores" array and an Int32 "rank". Both are passed to
        // onCompletion together.
        APIRequest.Post(endpoint, data, 
        (BsonDocument Rep) =>
        {
            Debug.Log("Rep=" + Rep.ToString());
            
            List<APIScore> Scores = new List<APIScore>();
            BsonArray Array = Rep.GetValue("scores").AsBsonArray;
            foreach (BsonValue val in Array)
            {
                // These entries are read without their mission name, so MissionName is left null.
                Scores.Add(new APIScore
                {
                    PlayerName = val.AsBsonDocument.GetValue("user").AsBsonDocument.GetValue("oculus_name").AsString,
                    MissionName = null,
                    Points = val.AsBsonDocument.GetValue("points").AsInt32,
                    Timestamp = val.AsBsonDocument.GetValue("createdAt").AsString
                });
            }

            int rank = Rep.GetValue("rank").AsInt32;

            onCompletion(Scores, rank);            
        },
        (APIError error) => 
        {
            if (onError != null)
            {
                onError(error);
            }
        });
    }

    /// <summary>
    /// Each call creates one instance that holds its callbacks and the parsed reply for the
    /// lifetime of its coroutine.
    /// </summary>
    internal class APIRequest
    {
        public APIOnCompletion OnCompletion;
        public APIOnError OnError;
        public BsonDocument Response;

        public static void Get(
            string endpoint, 
            APIOnCompletion onCompletion, 
            APIOnError onError = null)
        {
        // "0" is treated as "no user loaded". The error is raised synchronously, before any
        // coroutine starts.
        if (GlobalController.OculusId == "0")
        {
            if (onError != null)
            {
                onError(new APIError
                {
                    isHttpError = false,
                    isNetworkError = false,
                    isValueError = true,
                    message = "Oculus ID and Username empty."
                });
            }
            
            return;
        }
        
            APIRequest request = new APIRequest
            {
                OnCompletion = onCompletion,
                OnError = onError
            };
            // The callbacks run later, when the coroutine resumes after the request completes, not
            // inside this call.
            APIClient.Instance.StartCoroutine(request.Get(APIClient.URI + endpoint));
        }

        public static void Post(
            string endpoint, 
            BsonDocument data,
            APIOnCompletion onCompletion, 
            APIOnError onError = null)
        {
        if (GlobalController.OculusId == "0")
        {
            if (onError != null)
            {
                onError(new APIError
                {
                    isHttpError = false,
                    isNetworkError = false,
                    isValueError = true,
                    message = "Oculus ID and Username empty."
                });
            }
            
            return;
        }

            APIRequest request = new APIRequest
            {
                OnCompletion = onCompletion,
                OnError = onError
            };
            APIClient.Instance.StartCoroutine(request.Post(APIClient.URI + endpoint, data));
        }

        IEnumerator Get(string targetURI)
        {
            // The using block disposes the request once the coroutine has read the result and
            // called back.
            using (UnityWebRequest req = new UnityWebRequest(targetURI, "GET"))
            {   
                req.downloadHandler = new DownloadHandlerBuffer();
                req.SetRequestHeader("Content-Type", "application/json");
                yield return req.Send();

                // The reply is parsed only for a request without network or HTTP error that has a
                // non-empty body. A successful empty reply goes to OnError with both error flags
                // false. Text that BsonDocument.Parse cannot read throws inside the coroutine, and
                // then neither callback runs.
                if (req.isNetworkError == false && req.isHttpError == false && req.downloadHandler.data.Length > 0)
                {
                    Response = BsonDocument.Parse(Encoding.UTF8.GetString(req.downloadHandler.data));
                }

                if (Response != null)
                {
                    // OnCompletion is called without a null check. The public wrappers always pass
                    // one.
                    OnCompletion(Response);
                }   
                else if (OnError != null)
                {
                    OnError(
                        new APIError 
                        { 
                            isHttpError = req.isHttpError, 
                            isNetworkError = req.isNetworkError,
                            isValueError = false,
                            message = req.error
                        }
                    );
                }
            }
        }

        IEnumerator Post(string targetURI, BsonDocument data)
        {           
            using (UnityWebRequest req = new UnityWebRequest(targetURI, "POST"))
            {   
                // The body is the JSON text from BsonDocument.ToString, encoded as UTF-8 and sent
                // raw with the JSON content type.
                byte[] body = Encoding.UTF8.GetBytes(data.ToString());
                req.uploadHandler = new UploadHandlerRaw(body);
                req.downloadHandler = new DownloadHandlerBuffer();
                req.SetRequestHeader("Content-Type", "application/json");
                yield return req.Send();

                // Same success rule as Get: no error flag and a non-empty body are needed before
                // the reply is parsed.
                if (req.isNetworkError == false && req.isHttpError == false && req.downloadHandler.data.Length > 0)
                {
                    Response = BsonDocument.Parse(Encoding.UTF8.GetString(req.downloadHandler.data));
                }

                if (Response != null)
                {
                    OnCompletion(Response);
                }   
                else if (OnError != null)
                {
                    OnError(
                        new APIError 
                        { 
                            isHttpError = req.isHttpError, 
                            isNetworkError = req.isNetworkError,
                            isValueError = false,
                            message = req.error
                        }
                    );
                }
            }
        }
    }
}
