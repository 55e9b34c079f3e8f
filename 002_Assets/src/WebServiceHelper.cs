using System;
using System.Text;

using Assets._GarvoVoLibs.Net;

using BestHTTP;

using garvoVo.Logic.Base.garvoVoApiCommands;

using Promises;

/// <summary>
/// The server's web API: a command is posted as JSON to BaseUrl plus the command's class name,
/// and the reply comes back as JSON. BaseUrlContent is where downloadable content lies. Both are
/// on the game-server's address.
/// </summary>
public class WebServiceHelper : zfMonoBehaviourSingleton<WebServiceHelper>
{
    public string BaseUrl { get { return SRManager.Instance.ServerAddress + "api/"; } }
    public string BaseUrlContent { get { return SRManager.Instance.ServerAddress + "content/"; } }

    /// <summary>
    /// Sends the command; the promise resolves with the reply, or rejects with ClientError set.
    /// Authorized calls carry the player's access token; silent ones log no failure.
    /// </summary>
    public Promise<ApiReplyWrapper<TReply>> ApiCall<TReply, TCommand>(TCommand command, bool authorized = true, string method = "POST", bool silent = false, TimeSpan timeout = default(TimeSpan))
    {
        Deferred<ApiReplyWrapper<TReply>> def = new Deferred<ApiReplyWrapper<TReply>>();
        Send(typeof(TCommand).Name, method, JsonHelper.Serialize(command), authorized, timeout).Done(json =>
        {
            def.Resolve(new ApiReplyWrapper<TReply> { Reply = JsonHelper.Deserialize<TReply>(json) });
        }).Fail(error =>
        {
            if (!silent)
            {
                _GarvoVoLibs.Db.LogError(typeof(TCommand).Name + ": " + error);
            }
            def.Reject(new ApiReplyWrapper<TReply> { ClientError = error });
        });
        return def.Promise();
    }

    /// <summary>Sends JSON to the API path; resolves with the reply's text, or rejects with why not.</summary>
    public Promise<string> Send(string path, string method, string json, bool authorized, TimeSpan timeout)
    {
        Deferred<string> def = new Deferred<string>();
        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + path), method == "GET" ? HTTPMethods.Get : HTTPMethods.Post, (req, response) =>
        {
            if (response != null && response.IsSuccess)
            {
                def.Resolve(response.DataAsText);
            }
            else
            {
                def.Reject(response == null ? req.State.ToString() : response.StatusCode + " " + response.DataAsText);
            }
        });
        request.AddHeader("Content-Type", "application/json");
        if (authorized)
        {
            request.AddHeader("Authorization", "Bearer " + garvoVoIdentityManager.Instance.AccessToken);
        }
        if (timeout > TimeSpan.Zero)
        {
            request.Timeout = timeout;
        }
        request.RawData = Encoding.UTF8.GetBytes(json);
        request.Send();
        return def.Promise();
    }
}
