// Stand-ins for outside services that are not rebuilt: the Internet Reachability Verifier
// (always reachable), UniRate's app-store rating prompt and the AsmodeeDigital cross-promotion
// "more games" popup (both show nothing here).

/// <summary>
/// Tells whether the internet can be reached; here it always can.
/// </summary>
public class InternetReachabilityVerifier
{
    public enum Status
    {
        Offline,
        NetVerified
    }

    public static readonly InternetReachabilityVerifier Instance = new InternetReachabilityVerifier();

    public Status status
    {
        get { return Status.NetVerified; }
    }
}

/// <summary>
/// Asks the user to rate the app in the store; no store is reached here.
/// </summary>
public class UniRate
{
    public static readonly UniRate Instance = new UniRate();

    public void RateIfNetworkAvailable()
    {
    }
}

namespace AsmodeeDigital.CrossPromo.Plugin.View
{
    /// <summary>
    /// The publisher's "more games" popup; there is no catalogue to show here.
    /// </summary>
    public class CrossPromoView
    {
        public static readonly CrossPromoView Instance = new CrossPromoView();

        public void ShowMoreGamesPopup()
        {
        }
    }
}
