/*
 * Time modes for ranked games; GameTime is the only one defined.
 */
namespace garvoVo.BaseLogic.MatchMaking
{
    public enum RankedGameTimeMode
    {
        GameTime,
    }
}
