/// <summary>
/// A downloadable content pack; each pack says what it does when it is activated.
/// </summary>
public abstract class DLCBase
{
    protected abstract void ActivateAction();
}
