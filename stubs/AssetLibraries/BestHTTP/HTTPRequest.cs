// Stand-in for BestHTTP's HTTP client: a request sent with System.Net.Http, whose callback runs
// on the engine's player loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// This stub knows only GET and POST; BestHTTP's enum also has other verbs such as Head, Put
    /// and Delete.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Post
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    /// <summary>
    /// A request to the address; the callback gets the request and, when an answer came, the
    /// response.
    /// </summary>
    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Uri uri;
        private readonly HTTPMethods method;
        private readonly Action<HTTPRequest, HTTPResponse> callback;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, Action<HTTPRequest, HTTPResponse> callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods method, Action<HTTPRequest, HTTPResponse> callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public HTTPRequestStates State { get; private set; }

        /// <summary>
        /// How long the whole request may take; zero for no limit.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// The body sent.
        /// </summary>
        public byte[] RawData { get; set; }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance;
            HttpRequestMessage message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            // BestHTTP gives a request a sixty-second Timeout by default; here Timeout starts at
            // zero, so this token sets no limit of its own unless a caller sets one.
            CancellationTokenSource timeout = Timeout > TimeSpan.Zero ? new CancellationTokenSource(Timeout) : new CancellationTokenSource();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using (HttpResponseMessage answer = await client.SendAsync(message, timeout.Token))
                    {
                        response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
                    }
                    State = HTTPRequestStates.Finished;
                }
                catch (OperationCanceledException)
                {
                    State = HTTPRequestStates.TimedOut;
                }
                catch (HttpRequestException)
                {
                    State = HTTPRequestStates.Error;
                }
                dispatcher.Enqueue(() => callback(this, response));
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int StatusCode { get; private set; }

        /// <summary>
        /// True for a 2xx status.
        /// </summary>
        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(Data); }
        }
    }
}
