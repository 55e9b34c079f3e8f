// Stand-in for BestHTTP's SignalR hub proxy. The transport is the ASP.NET Core SignalR client:
// the hub is reached at the server address plus the hub's name. Each call carries a method name
// and the signal as JSON text and brings back the reply's JSON text; messages the server pushes
// reach the handlers registered with On. Callbacks run on the engine's player loop.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace BestHTTP.SignalR.Hubs
{
    /// <summary>
    /// The client side of one hub of a game-server.
    /// </summary>
    public class Hub
    {
        private static int awaited;
        private readonly Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();
        private HubConnection connection;
        private UnityMainThreadDispatcher pushDispatcher;

        public Hub(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// True while a call waits for the server's reply (until the reply is queued for the player
        /// loop): a host keeps the frames to the clock meanwhile, as a client times its calls out in
        /// game time.
        /// </summary>
        public static bool Awaiting
        {
            get { return Volatile.Read(ref awaited) > 0; }
        }

        public bool IsConnected
        {
            get { return connection != null && connection.State == HubConnectionState.Connected; }
        }

        /// <summary>
        /// Connects to this hub on the game-server at serverAddress (its path is the hub's name, its
        /// query kept), closing an earlier connection;
        /// calls onOpened, or onError with the reason.
        /// </summary>
        public void Open(Uri serverAddress, Action onOpened, Action<string> onError)
        {
            connection?.DisposeAsync();
            UnityMainThreadDispatcher dispatcher = pushDispatcher = UnityMainThreadDispatcher.Instance;
            UriBuilder address = new UriBuilder(serverAddress) { Path = serverAddress.AbsolutePath.TrimEnd('/') + "/" + Name };
            connection = new HubConnectionBuilder().WithUrl(address.Uri).Build();
            foreach (string method in handlers.Keys)
            {
                Listen(method);
            }
            connection.StartAsync().ContinueWith(started => dispatcher.Enqueue(() =>
            {
                if (started.IsCompletedSuccessfully)
                {
                    onOpened();
                }
                else
                {
                    onError(Reason(started));
                }
            }));
        }

        /// <summary>
        /// Calls the server method with the signal's JSON; onResult gets the reply's JSON, onError
        /// the error, also when no game-server is connected.
        /// </summary>
        public void Call(string method, string signalJson, Action<string> onResult, Action<string> onError)
        {
            UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance;
            if (!IsConnected)
            {
                dispatcher.Enqueue(() => onError("No game-server is connected to hub " + Name + "."));
                return;
            }
            Interlocked.Increment(ref awaited);
            connection.InvokeAsync<string>(method, signalJson).ContinueWith(reply => dispatcher.Enqueue(() =>
            {
                if (reply.IsCompletedSuccessfully)
                {
                    onResult(reply.Result);
                }
                else
                {
                    onError(Reason(reply));
                }
            })).ContinueWith(queued => Interlocked.Decrement(ref awaited));
        }

        /// <summary>
        /// Hands each message the server pushes under the method name, as JSON, to the handler.
        /// </summary>
        public void On(string method, Action<string> onMessage)
        {
            bool listening = handlers.ContainsKey(method);
            handlers[method] = onMessage;
            if (connection != null && !listening)
            {
                Listen(method);
            }
        }

        private static string Reason(Task task)
        {
            return task.Exception == null ? "Cancelled." : task.Exception.GetBaseException().Message;
        }

        private void Listen(string method)
        {
            connection.On<string>(method, json => pushDispatcher.Enqueue(() => handlers[method](json)));
        }
    }
}
