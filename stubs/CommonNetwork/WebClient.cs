// Stand-in for the maker's HTTP client (CommonNetwork.Http.WebClient); see README. It does the
// request for real with System.Net.Http.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace CommonNetwork.Http
{
    public class WebClient : IDisposable
    {
        private static readonly HttpClient sHttp = new HttpClient();
        private HttpResponseMessage mMessage;
        private Stream mFile;

        public WebRequest Request { get; private set; }
        /// <summary>Null until a connection has answered.</summary>
        public WebResponse Response { get; private set; }

        public WebClient(Uri url)
        {
            Request = new WebRequest(url);
        }

        /// <summary>Sends the request and returns the body as a stream; Response holds the status. A
        /// file URL reads the file, 404 when there is none.</summary>
        public Stream Connect()
        {
            if (Request.Url.IsFile)
            {
                mFile = File.Exists(Request.Url.LocalPath) ? File.OpenRead(Request.Url.LocalPath) : Stream.Null;
                Response = new WebResponse(mFile == Stream.Null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK", mFile);
                return mFile;
            }
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(Request.Method), Request.Url);
            if (!string.IsNullOrEmpty(Request.Referer))
            {
                message.Headers.Referrer = new Uri(Request.Referer);
            }
            if (Request.Content != null)
            {
                message.Content = new ByteArrayContent(Request.Content);
                if (!string.IsNullOrEmpty(Request.ContentType))
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", Request.ContentType);
                }
            }
            mMessage = sHttp.Send(message, HttpCompletionOption.ResponseHeadersRead);
            Stream body = mMessage.Content.ReadAsStream();
            Response = new WebResponse("HTTP/" + mMessage.Version + " " + (int)mMessage.StatusCode + " " + mMessage.ReasonPhrase, body);
            return body;
        }

        /// <summary>Connects on a worker thread and then calls back there; a failed connection leaves Response null.</summary>
        public void ConnectAsync(Action<WebClient> callback)
        {
            Task.Run(() =>
            {
                try
                {
                    Connect();
                }
                catch (Exception)
                {
                    Response = null;
                }
                callback(this);
            });
        }

        public void Dispose()
        {
            if (mFile != null)
            {
                mFile.Dispose();
                mFile = null;
            }
            if (mMessage != null)
            {
                mMessage.Dispose();
                mMessage = null;
            }
        }
    }

    public class WebRequest
    {
        public Uri Url { get; private set; }
        public string Method = "GET";
        public string Referer;
        public string ContentType;
        public byte[] Content;

        public WebRequest(Uri url)
        {
            Url = url;
        }
    }

    public class WebResponse
    {
        private readonly Stream mBody;

        /// <summary>The status line, e.g. "HTTP/1.1 200 OK".</summary>
        public string Status { get; private set; }

        public WebResponse(string status, Stream body)
        {
            Status = status;
            mBody = body;
        }

        public byte[] ReadContentToEnd()
        {
            using (MemoryStream all = new MemoryStream())
            {
                mBody.CopyTo(all);
                return all.ToArray();
            }
        }
    }
}
