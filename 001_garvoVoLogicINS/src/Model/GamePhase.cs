/*
 * Serializable game phases, where EndPhase is the default value 0.
 */
using System;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public enum GamePhase
    {
        EndPhase,
        LastRoundPhase,
        PlayerTurnPhase,
    }
}
