/// <summary>
/// A computer opponent as a scene object: it builds the rules AI that plays one seat.
/// </summary>
public interface IAIObject<TAI, TGame>
{
    TAI AI { get; }

    /// <summary>
    /// Builds the AI for the seat; a forced init replaces one built before.
    /// </summary>
    void Init(int playernumber, TGame game, bool forceinit);

    void Init(int playernumber);

    void ResetInitialization();
}
