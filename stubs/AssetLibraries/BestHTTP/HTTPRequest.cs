// Stand-in for BestHTTP's HTTP client: a GET request sent with System.Net.Http, whose callback
// runs on the engine's player loop.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BestHTTP
{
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
    /// A GET request to the address; the callback gets the request and, when an answer came, the
    /// response.
    /// </summary>
    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Uri uri;
        private readonly Action<HTTPRequest, HTTPResponse> callback;

        public HTTPRequest(Uri uri, Action<HTTPRequest, HTTPResponse> callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPRequestStates State { get; private set; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance;
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using (HttpResponseMessage message = await client.GetAsync(uri))
                    {
                        response = new HTTPResponse((int)message.StatusCode, await message.Content.ReadAsByteArrayAsync());
                    }
                    State = HTTPRequestStates.Finished;
                }
                catch (TaskCanceledException)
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
        private readonly int statusCode;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            this.statusCode = statusCode;
            Data = data;
        }

        /// <summary>
        /// True for a 2xx status.
        /// </summary>
        public bool IsSuccess
        {
            get { return statusCode >= 200 && statusCode < 300; }
        }

        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(Data); }
        }
    }
}
