using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Posts a form to the account service off the main thread and calls back on the main thread,
/// from this component's Update. A component destroyed before its answer drops the callback.
/// </summary>
public class HttpRequest : MonoBehaviour
{
    public enum ResultType
    {
        Success = 0,
        Error = 1,
        TimeOut = 2,
    }

    public class ResponseData
    {
        public ResponseResult Result;
        /// <summary>The reply body (JSON); empty when the request failed.</summary>
        public string Content = string.Empty;
    }

    public delegate void Response(ResponseData data);

    /// <summary>A request with no answer by then ends as TimeOut.</summary>
    public const int TIMEOUT_SEC = 10;

    private static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(TIMEOUT_SEC) };

    private readonly object mLock = new object();
    private readonly List<KeyValuePair<Response, ResponseData>> mAnswered = new List<KeyValuePair<Response, ResponseData>>();

    /// <summary>
    /// Posts the fields form-urlencoded to url; type is the request's type, named in the log.
    /// </summary>
    public void RequestPost(string url, Dictionary<string, string> fields, int type, Response callback)
    {
        Task.Run(() => Post(url, fields, type, callback));
    }

    private async Task Post(string url, Dictionary<string, string> fields, int type, Response callback)
    {
        ResponseData data = new ResponseData();
        try
        {
            HttpResponseMessage reply = await sClient.PostAsync(url, new FormUrlEncodedContent(fields));
            string body = await reply.Content.ReadAsStringAsync();
            if (reply.IsSuccessStatusCode)
            {
                data.Result = ResponseResult.OK;
                data.Content = body;
            }
            else
            {
                data.Result = ResponseResult.Error;
                Debug.LogWarning("HttpRequest " + url + " type " + type + ": " + (int)reply.StatusCode + " " + reply.ReasonPhrase);
            }
        }
        catch (OperationCanceledException)
        {
            data.Result = ResponseResult.TimeOut;
            Debug.LogWarning("HttpRequest " + url + " type " + type + ": no answer in " + TIMEOUT_SEC + " s");
        }
        catch (Exception e)
        {
            data.Result = ResponseResult.Error;
            Debug.LogWarning("HttpRequest " + url + " type " + type + ": " + e.Message);
        }
        lock (mLock)
        {
            mAnswered.Add(new KeyValuePair<Response, ResponseData>(callback, data));
        }
    }

    void Update()
    {
        KeyValuePair<Response, ResponseData>[] answered;
        lock (mLock)
        {
            if (mAnswered.Count == 0)
            {
                return;
            }
            answered = mAnswered.ToArray();
            mAnswered.Clear();
        }
        foreach (KeyValuePair<Response, ResponseData> answer in answered)
        {
            if (answer.Key != null)
            {
                answer.Key(answer.Value);
            }
        }
    }

    /// <summary>Removes this component; an answer still on its way is dropped.</summary>
    public void Destroy()
    {
        Destroy(this);
    }
}
