using System;

using BestHTTP.SignalR.Hubs;

using garvoVo.BaseLogic.garvoVoMessaging.Signals;

using Promises;

namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    /// <summary>Runs one call of a hub method.</summary>
    public static class garvoVoSignalRHubRunner
    {
        /// <summary>
        /// Sends the signal as JSON and resolves with the reply read from JSON. A failed call, or
        /// a reply with an Error, rejects with a reply whose Error tells why. Silent calls log no
        /// failure; connectFirst connects the hub when it is not connected yet.
        /// </summary>
        public static Promise<TReply> Execute<TReply, TSignal>(Hub hub, string method, TSignal signal, Guid callId, bool silent = false, bool connectFirst = false)
            where TReply : IddNetSignal, new()
        {
            Deferred<TReply> def = new Deferred<TReply>();
            Action<TReply> fail = reply =>
            {
                if (!silent)
                {
                    Db.LogError(method + " (" + callId + "): " + reply.Error);
                }
                def.Reject(reply);
            };
            Action call = () => hub.Call(method, JsonHelper.Serialize(signal), json =>
            {
                TReply reply;
                try
                {
                    reply = JsonHelper.Deserialize<TReply>(json);
                }
                catch (Exception e)
                {
                    fail(new TReply { Error = e.Message });
                    return;
                }
                if (string.IsNullOrEmpty(reply.Error))
                {
                    def.Resolve(reply);
                }
                else
                {
                    fail(reply);
                }
            }, error => fail(new TReply { Error = error }));

            if (connectFirst && !hub.IsConnected)
            {
                SRManager.Instance.Connect().Done(name => call()).Fail(error => fail(new TReply { Error = error }));
            }
            else
            {
                call();
            }
            return def.Promise();
        }
    }
}
