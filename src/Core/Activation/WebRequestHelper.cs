/*
 * Runs Unity web requests as coroutines and passes results back through public delegates.
 * IsConnectionCheck reports reachability as a bool. SendGetResponse POSTs a form and delivers the
 * body text, or a generated JSON failure, as a string.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Core.Activation
{
    public class WebRequestHelper : MonoBehaviour
    {
        public Action<bool> isConnection;

        public System.Collections.IEnumerator IsConnectionCheck(string uri)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
            {
                yield return webRequest.SendWebRequest();

                // Only network errors count as failure; an HTTP error status still reports true.
                isConnection?.Invoke(!webRequest.isNetworkError);
            }
        }
        public Action<string> receiveGetResponse;
        public void SendGetResponse(string uri, WWWForm form)
        {
            // Stops any earlier request started on this component, so at most one POST is in
            // flight.
            StopAllCoroutines();
            StartCoroutine(CorSendGetResponse(uri, form));
        }
        public System.Collections.IEnumerator CorSendGetResponse(string uri, WWWForm form)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
            {
                yield return webRequest.SendWebRequest();

                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    // Network and HTTP errors become {"success":"False","message":"networkError"},
                    // the shape that ActivationManager's handlers parse.
                    receiveGetResponse?.Invoke((new JObject(new JProperty("success", "False"), new JProperty("message", "networkError"))).ToString());
                }
                else
                {
                    receiveGetResponse?.Invoke(webRequest.downloadHandler.text);
                }
                
            }
        }
    }
}
