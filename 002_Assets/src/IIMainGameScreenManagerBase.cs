/// <summary>
/// The game screen, whatever its game types.
/// </summary>
public interface IIMainGameScreenManagerBase
{
}
