/*
 * Builds UnityWebRequests for an analytics endpoint and runs them as coroutines that parse the
 * reply into a ServerResult. TestServerAndSend first pings the endpoint with a GET. Only when that
 * reply parses without errors does it post the user and the batch of GeneralInfo records through
 * SendAsync. A reply counts as failed when the transport reports an error or when its JSON error
 * array is non-empty. Success and error callbacks are optional and are skipped when null. The
 * endpoint address is read from an environment variable on every access, with a fixed fallback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dandara.Analytics;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;

namespace Dandara.Analytics
{
    class ServerCommunication
    {

        /// <summary>
        /// Read each time the property is used, so changing the variable at runtime affects the
        /// next request that is built.
        /// </summary>
        public static string url { get { return Environment.GetEnvironmentVariable("DANDARA_ANALYTICS_URL") ?? "http://www.studio.example/games/dandara/analytics/"; } }
        const float pingTimeOutSeconds = 2f;

        public delegate void DelTreatRequest(string errorMessage, ServerResult result);
        public delegate void DelTreatServerResult(ServerResult request);

        public ServerCommunication()
        {
        }

        /// <summary>
        /// Formats the transport flag and message, e.g. "Error True: &lt;message&gt;". It is used
        /// for both transport failures and server-reported failures.
        /// </summary>
        private static string GetErrorMessage(UnityWebRequest request)
        {
            return ("Error " + request.isError + ": " + request.error);
        }

        /// <summary>
        /// Posts two form fields: the user's JSON under the name that UserInfo provides, and a
        /// "data" field holding a JSON array of the records. JsonUtility serializes single objects,
        /// so the brackets and commas are joined by hand: two records give "[{...},{...}]", and
        /// none gives "[]".
        /// </summary>
        public static UnityWebRequest MakePostRequest(UserInfo user, IEnumerable<GeneralInfo> sendables)
        {
            WWWForm form = new WWWForm();
            bool hadFirst = false;
            StringBuilder dataToSend = new StringBuilder();
            dataToSend.Append("[");
            foreach (var item in sendables)
            {
                if(hadFirst) {
                    dataToSend.Append(',');
                }
                string toAdd = JsonUtility.ToJson(item);
                dataToSend.Append(toAdd);
                hadFirst = true;
            }
            dataToSend.Append("]");
            string sending = dataToSend.ToString();
            Debug.Log("Data to send: " + sending);
            form.AddField(user.postParameterName, JsonUtility.ToJson(user));
            form.AddField("data", sending);
            UnityWebRequest request = UnityWebRequest.Post(url, form);
            return request;
        }

        /// <summary>
        /// Adds one field per info under its own parameter name, plus get=true; unlike
        /// MakePostRequest, it sends no data array.
        /// </summary>
        public static UnityWebRequest MakePostRequestGet(IEnumerable<ISendableInfo> sendables)
        {
            WWWForm form = new WWWForm();
            foreach (var info in sendables)
            {
                form.AddField(info.postParameterName, info.toJSON());
            }
            form.AddField("get", "true");
            UnityWebRequest request = UnityWebRequest.Post(url, form);
            return request;
        }

        public static UnityWebRequest MakeGetRequest()
        {
            UnityWebRequest request = UnityWebRequest.Get(url);
            return request;
        }

        public static IEnumerator TestServerAndSend(UserInfo user, IEnumerable<GeneralInfo> info, DelTreatServerResult onSuccess, DelTreatRequest onError = null)
        {
            Debug.LogWarning("Starting SEND, Pinging Server.");
            var ping = MakeGetRequest();
            yield return ping.Send();

            // A transport failure on the ping only logs; onError is not called on this path.
            if (ping.isError)
            {
                Debug.LogError("Can't reach " + url);
                yield break;
            }

            // A null parse result is treated like a server error, and onError then receives that
            // null or the failing result.
            ServerResult pingResult = JsonUtility.FromJson<ServerResult>(ping.downloadHandler.text);
            if (pingResult == null || pingResult.isError())
            {
                Debug.LogError("Error inside server on first ping!");
                if (onError != null)
                {
                    onError(GetErrorMessage(ping), pingResult);
                }
                yield break;
            }

            Debug.Log("Server OK, Making POST Request!");
            var post = MakePostRequest(user, info);
            // The argument types match the private DelTreatServerResult overload, so that overload
            // runs, not the public one.
            yield return SendAsync(post, onSuccess, onError);
        }

        /// <summary>
        /// Private overload: passes the whole ServerResult to onSuccess, and passes null as the
        /// result when the transport itself failed.
        /// </summary>
        static IEnumerator SendAsync(UnityWebRequest request, DelTreatServerResult onSuccess, DelTreatRequest onError = null)
        {
            Debug.Log("Sending!");
            yield return request.Send();
            if (request.isError)
            {
                if(onError != null)
                {
                    onError(GetErrorMessage(request), null);
                }
            }
            else
            {
                Debug.Log("[ANALYTICS] Received request:");
                Debug.Log(request.downloadHandler.text);
                ServerResult result = JsonUtility.FromJson<ServerCommunication.ServerResult>(request.downloadHandler.text);
                if(result.isError())
                {
                    if (onError != null)
                    {
                        onError(GetErrorMessage(request), result);
                    }
                } else
                {
                    if(onSuccess != null)
                    {
                        onSuccess(result);
                    }
                }
            }
        }

        /// <summary>
        /// Public overload for DelTreatComResult callbacks. On success it passes only the output
        /// string; on a server error, only the last entry of the error array; on a transport
        /// failure, the request's error text. Each outcome is also logged through OnPostSuccess or
        /// OnPostError before the callback.
        /// </summary>
        public static IEnumerator SendAsync(UnityWebRequest request, DelTreatComResult onSuccess, DelTreatComResult onError = null)
        {
            Debug.Log("Sending!");
            yield return request.Send();
            if (request.isError)
            {
                OnPostError(request, null);
                if(onError != null)
                {
                    onError(request.error);
                }
            }
            else
            {
                Debug.Log("[ANALYTICS] Received request:");
                Debug.Log(request.downloadHandler.text);
                var result = JsonUtility.FromJson<ServerCommunication.ServerResult>(request.downloadHandler.text);
                if(result.isError())
                {
                    OnPostError(request, result);
                    if (onError != null)
                    {
                        // isError has just confirmed at least one entry, so Length-1 is in range.
                        onError(result.error[result.error.Length-1]);
                    }
                } else
                {
                    OnPostSuccess(result);
                    if (onSuccess != null)
                    {
                        onSuccess(result.output);
                    }
                }
            }
        }

        /// <summary>
        /// Shape of the JSON the endpoint returns; JsonUtility fills the public fields by name, so
        /// they must match the reply's keys.
        /// </summary>
        [Serializable]
        public class ServerResult
        {
            public string[] debug;
            public string[] error;
            public string output;

            public ServerResult()
            {

            }

            public bool isError()
            {
                return error.Length > 0;
            }
        }

        static void OnPostSuccess(ServerResult result)
        {
            Debug.LogWarning("Received POST result!");

            foreach (var debug in result.debug)
            {
                Debug.Log("Debug: " + debug);
            }

            foreach (var error in result.error)
            {
                Debug.Log("Error: " + error);
            }

            Debug.Log("Output: " + result.output);
        }

        /// <summary>
        /// With a parsed result it logs the server errors and debug lines; without one it logs the
        /// transport error instead.
        /// </summary>
        static void OnPostError(UnityWebRequest request, ServerResult result)
        {
            if(result != null)
            {
                foreach (var error in result.error)
                {
                    Debug.LogError("Error: " + error);
                }

                foreach (var debug in result.debug)
                {
                    Debug.LogWarning("Debug: " + debug);
                }
            }
            else
            {
                Debug.LogError("Error " + request.isError + ": " + request.error);
            }
        }
        
    }
}
