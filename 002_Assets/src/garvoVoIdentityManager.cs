using System;

using Promises;

/// <summary>
/// The player's account. The account server is not rebuilt: registering makes the account on
/// this machine, an id and an access token kept in the settings, and logging in reads them.
/// </summary>
public class garvoVoIdentityManager : zfMonoBehaviourSingleton<garvoVoIdentityManager>
{
    /// <summary>Registers a new account at every login, for tests with several players.</summary>
    public bool CreateAlwaysNewUserForTesting;

    public string GamePrefix { get; private set; }

    /// <summary>The account of the player on this machine; empty while there is none.</summary>
    public Guid garvoVoId { get; private set; }

    public string AccessToken
    {
        get { return PPrefs.GetString("AccessToken"); }
    }

    protected override void Awake()
    {
        base.Awake();
        if (CheckAccessTokenValid())
        {
            garvoVoId = Guid.Parse(PPrefs.GetString("garvoVoId"));
        }
    }

    public void SetGamePrefix(string prefix)
    {
        GamePrefix = prefix;
    }

    public bool CheckAccessTokenValid()
    {
        Guid id;
        return AccessToken != "" && Guid.TryParse(PPrefs.GetString("garvoVoId"), out id);
    }

    /// <summary>Logs in, registering first where no valid account is kept; resolves with the access token.</summary>
    public Promise<string> RegisterOrLogin()
    {
        if (CreateAlwaysNewUserForTesting || !CheckAccessTokenValid())
        {
            PPrefs.SetString("garvoVoId", Guid.NewGuid().ToString());
            PPrefs.SetString("AccessToken", Guid.NewGuid().ToString("N"));
        }
        garvoVoId = Guid.Parse(PPrefs.GetString("garvoVoId"));
        Deferred<string> def = new Deferred<string>();
        def.Resolve(AccessToken);
        return def.Promise();
    }

    public void Logout()
    {
        PPrefs.SetString("AccessToken", "");
        garvoVoId = Guid.Empty;
    }

    /// <summary>Acts as the given account, to look at a downloaded game from its player's side.</summary>
    public void SetDebugId(Guid id)
    {
        garvoVoId = id;
    }
}
