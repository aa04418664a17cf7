using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// One-off HTTP requests from any thread: a GET, or a POST when there are form fields or body
/// bytes. The callbacks run on a worker thread; callers hand results on to the main thread
/// themselves.
/// </summary>
public static class AlltollHttpRequest
{
    public class Result
    {
        public int code;
        public byte[] bytes = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    public delegate void SuccessCallback(Result result);

    public delegate void ErrorCallback(string error, int code, Result result);

    private static readonly HttpClient sClient = new HttpClient();

    /// <summary>
    /// fields are sent form-urlencoded; otherwise data is sent as the body. headers may set the
    /// body's Content-Type. An answer outside 2xx, or no answer, goes to onError when given.
    /// </summary>
    public static void Request(string url, Dictionary<string, string> fields, byte[] data, Dictionary<string, string> headers, SuccessCallback onSuccess, ErrorCallback onError)
    {
        Task.Run(() => Send(url, fields, data, headers, onSuccess, onError));
    }

    private static async Task Send(string url, Dictionary<string, string> fields, byte[] data, Dictionary<string, string> headers, SuccessCallback onSuccess, ErrorCallback onError)
    {
        Result result = new Result();
        try
        {
            HttpRequestMessage message = new HttpRequestMessage(fields == null && data == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (fields != null)
            {
                message.Content = new FormUrlEncodedContent(fields);
            }
            else if (data != null)
            {
                message.Content = new ByteArrayContent(data);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (message.Content != null && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                    else
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            HttpResponseMessage reply = await sClient.SendAsync(message);
            result.code = (int)reply.StatusCode;
            result.bytes = await reply.Content.ReadAsByteArrayAsync();
            if (!reply.IsSuccessStatusCode)
            {
                if (onError != null)
                {
                    onError(reply.ReasonPhrase, result.code, result);
                }
                return;
            }
        }
        catch (Exception e)
        {
            if (onError != null)
            {
                onError(e.Message, 0, result);
            }
            return;
        }
        if (onSuccess != null)
        {
            onSuccess(result);
        }
    }
}
