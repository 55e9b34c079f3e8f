/*
 * Holds one player's identity, score, treasures, bag of piece ids and statistics. ValueCopy writes
 * this player's values into another instance, and the copy constructor calls it on the source;
 * UpdateScore recomputes Score from the forest floor at BoardId in the given Game.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Controller;

namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class Player : IBasePlayer<Player, Statistics>
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public float Score { get; set; }
        public string ImageUrl { get; set; }
        public bool IsAI { get; set; }
        public bool DroppedOut { get; set; }
        public Statistics Stats { get; set; }
        /// <summary>
        /// Indexed by TreasureType, with length TreasureType.COUNT.
        /// </summary>
        public int[] Treasures;
        public int BoardId { get; set; }
        public List<int> PiecesInBag { get; set; }

        public IGameStatistics BaseStatistics()
        {
            // Returns null in every case; Stats is not passed out here.
            return null;
        }

        public Player()
        {
        }

        public Player(Player other)
        {
            other.ValueCopy(this);
        }

        public void ValueCopy(Player playerCopy)
        {
            playerCopy.Id = Id;
            playerCopy.Name = Name;
            playerCopy.Score = Score;
            playerCopy.IsAI = IsAI;
            playerCopy.DroppedOut = DroppedOut;

            // A new array of length TreasureType.COUNT is filled from the source, so the source's
            // Treasures must be non-null and at least that long.
            playerCopy.Treasures = new int[(int)TreasureType.COUNT];
            for (int i = 0; i < (int)TreasureType.COUNT; i++)
                playerCopy.Treasures[i] = Treasures[i];

            playerCopy.BoardId = BoardId;

            // A null Stats becomes an empty Statistics, so the copy never has null Stats.
            if (Stats != null)
                playerCopy.Stats = new Statistics(Stats);
            else
                playerCopy.Stats = new Statistics();

            playerCopy.ImageUrl = ImageUrl;
            // The bag becomes a new list, so changes to one player's bag leave the other's alone,
            // and a null source bag throws.
            playerCopy.PiecesInBag = new List<int>(PiecesInBag);
        }

        public void UpdateScore(Game game)
        {
            // Score is the covered cells within ALL_MASK plus the nuts plus half the berries. For
            // example, 20 cells, 3 nuts and 5 berries give 25.5.
            Score = BB9x8.bitcount(game.AllForestFloors[BoardId].OccupiedBB & BB9x8.ALL_MASK) + Treasures[(int)TreasureType.Nut] + Treasures[(int)TreasureType.Berry] / (float)2;
        }
    }
}
