/*
 * Creates a player with an empty piece bag, one treasure slot for each TreasureType before COUNT,
 * fresh statistics and a score of zero.
 */
using System;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Controller
{
    public static class PlayerController
    {
        public static Player CreatePlayer(string PlayerName, Guid playerID)
        {
            // An empty id is replaced with a new Guid, so the returned player never has Guid.Empty
            // as its Id.
            if (playerID == Guid.Empty) { playerID = Guid.NewGuid(); }
            Player player = new Player()
                                {
                                    Id = playerID,
                                    Name = PlayerName,
                                    Score = 0,
                                    PiecesInBag = new System.Collections.Generic.List<int>(0),
                                    Treasures = new int[(int)TreasureType.COUNT],
                                    Stats = new Statistics()
                                };

            // Each player starts with one berry, one mushroom and one nut.
            player.Treasures[(int) TreasureType.Berry] = 1;
            player.Treasures[(int) TreasureType.Mushroom] = 1;
            player.Treasures[(int) TreasureType.Nut] = 1;
            return player;
        }
    }
}
