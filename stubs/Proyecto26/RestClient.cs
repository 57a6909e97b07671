// Stand-in for Proyecto26's RestClient: Get, Post, Put and Patch over UnityWebRequest's stand-in.
// The reply settles the promise on the engine's main thread in a later frame, as the real
// client's coroutine does. An error reply rejects it with a RequestException whose text holds
// "HTTP/1.1 <code> <reason>" and the body.
using System;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace Proyecto26
{
    public class ResponseHelper
    {
        public string Text { get; internal set; }
    }

    public class RequestException : Exception
    {
        public RequestException(string message) : base(message)
        {
        }
    }

    public static class RestClient
    {
        public static IPromise<ResponseHelper> Get(string url) => Send("GET", url, null);
        public static IPromise<T> Get<T>(string url) => Send("GET", url, null).Transform(r => JsonUtility.FromJson<T>(r.Text));
        public static IPromise<ResponseHelper> Post(string url, string bodyString) => Send("POST", url, bodyString);
        public static IPromise<T> Post<T>(string url, string bodyString) => Send("POST", url, bodyString).Transform(r => JsonUtility.FromJson<T>(r.Text));
        public static IPromise<ResponseHelper> Put(string url, object bodyJson) => Send("PUT", url, JsonUtility.ToJson(bodyJson));
        public static IPromise<ResponseHelper> Patch(string url, string bodyString) => Send("PATCH", url, bodyString);

        private static Promise<ResponseHelper> Send(string method, string url, string body)
        {
            Promise<ResponseHelper> promise = new Promise<ResponseHelper>();
            UnityWebRequest.Send(method, url, body).ContinueWith(task =>
            {
                UnityWebRequest request = task.Result;
                if (request.error == null)
                {
                    promise.Resolve(new ResponseHelper { Text = request.text });
                }
                else
                {
                    promise.Reject(new RequestException(request.error + (request.text == null ? "" : "\n" + request.text)));
                }
            }, Engine.scheduler);
            return promise;
        }
    }
}
