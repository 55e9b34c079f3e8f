using System;
using System.Reflection;

using Assets._GarvoVoLibs.Net;

using BestHTTP.SignalR.Hubs;

using garvoVo.Logic.Base.garvoVoMessaging;

using Newtonsoft.Json.Linq;

using Promises;

/// <summary>
/// The connection to the game-server's hub. Messages the server pushes ("StreamMessage", JSON
/// whose MessageType names the message's class in the game's model or the base framework) go
/// to LPManager. The connection names the player's account (query parameter garvoVoId).
/// </summary>
public class SRManager : zfMonoBehaviourSingleton<SRManager>
{
    /// <summary>The game-server's address; a setting, on this machine by default.</summary>
    public string ServerAddress = "http://127.0.0.1:5000/";

    private Assembly modelAssembly;
    private Hub hub;
    private Guid connectedId;

    public bool ShowDebugGui { get; set; }

    public bool IsOnline
    {
        get { return hub != null && hub.IsConnected; }
    }

    public void SetConnection(Assembly modelAssembly, string prefix, Hub hub)
    {
        this.modelAssembly = modelAssembly;
        this.hub = hub;
        hub.On("StreamMessage", OnStreamMessage);
    }

    /// <summary>
    /// Connects once for the signed-in account, again after another account signed in; resolves
    /// with the hub's name, or rejects with the reason.
    /// </summary>
    public Promise<string> Connect()
    {
        Deferred<string> def = new Deferred<string>();
        if (IsOnline && connectedId == garvoVoIdentityManager.Instance.garvoVoId)
        {
            def.Resolve(hub.Name);
        }
        else
        {
            connectedId = garvoVoIdentityManager.Instance.garvoVoId;
            hub.Open(new Uri(ServerAddress + "?garvoVoId=" + garvoVoIdentityManager.Instance.garvoVoId), () => def.Resolve(hub.Name), error => def.Reject(error));
        }
        return def.Promise();
    }

    private void OnStreamMessage(string json)
    {
        string messageType = (string)JObject.Parse(json)["MessageType"];
        Type type = modelAssembly.GetType(messageType) ?? typeof(garvoVoMessageBase).Assembly.GetType(messageType);
        if (ShowDebugGui)
        {
            _GarvoVoLibs.Db.Log("Stream message " + messageType);
        }
        LPManager.Instance.HandleMessage((garvoVoMessageBase)JsonHelper.Deserialize(json, type), false);
    }
}
