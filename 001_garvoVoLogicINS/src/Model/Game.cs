/*
 * Holds the whole state of one game: players and their forest floors, the forest path, the round
 * in progress, phase and rule flags, the undo list, the random generator and a Zobrist hasher
 * created on first use. ValueCopy fills another Game with this state, reusing the target's player,
 * floor and round objects where present and copying lists into new ones. The piece catalogue is
 * built lazily by GetAllPieces, and StripGameForSending drops it together with the undo history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model.Actions;


namespace garvoVo.Logic.INS.Model
{
    [Serializable]
    public class Game : IBaseGame<Game, Player, Statistics>
    {
        #region IBaseGame
        public Guid TIdPre { get; set; }
        public Guid TIdPost { get; set; }

        public MetaGameInfos MetaGameInfos { get; set; }
        public NetworkGameInfos NetworkGameInfos { get; set; }

        public Guid Id { get; set; }

        public List<TurnStep> TurnSteps { get; set; }
        public List<garvoVoMessageBase> GameSteps { get; set; }

        public Guid CurrentPlayer { get; set; }
        public List<Guid> PlayerOrder { get; set; }
        public List<Guid> AwaitingInputFromPlayers { get; set; }

        public Guid PlayerOneID { get; set; }
        public Guid PlayerTwoID { get; set; }

        public List<Guid> PlayerGuidsSorted { get; set; }

        public void StripGameForSending()
        {
            // The piece cache is rebuilt by the next GetAllPieces call; the undo list becomes
            // empty rather than null, so ValueCopy can still iterate it.
            allPieces = null;
            UndoActionsBase = new List<ActionBase>();
        }

        public List<TurnStep> GetAllTurnSteps()
        {
            // A new list, so callers can change it without altering TurnSteps; the steps
            // themselves are shared.
            List<TurnStep> allCompleteSteps = new List<TurnStep>();
            allCompleteSteps.AddRange(TurnSteps);
            return allCompleteSteps;
        }

        public Dictionary<Guid, IBasePlayerBase> BasePlayersDict()
        {
            // Builds a new dictionary with the same keys, each Player viewed as IBasePlayerBase.
            return Players.ToDictionary(pair => pair.Key, pair => (IBasePlayerBase)pair.Value);
        }

        #endregion

        public Game PreviousState { get; set; }
        public Dictionary<Guid, Player> Players { get; set; }
        public List<ActionBase> UndoActionsBase { get; set; }

        public List<int> ForestPath { get; set; }
        public ActiveRoundDescription RoundDescription { get; set; }

        /// <summary>
        /// Not copied by ValueCopy, so each copy builds its own catalogue on its first GetAllPieces
        /// call.
        /// </summary>
        Dictionary<int, Piece> allPieces = null;
        public GamePhase GamePhase { get; set; }
        public CoreClrRandom RandGenerator { get; set; }
        public int[] AnimalTiles { get; set; }

        public Dictionary<int, Piece> GetAllPieces()
        {
            // done only once when the game is started
            if (allPieces == null)
                allPieces = GameComponentsCreator.CreateAllPieces();
            return allPieces;
        }

        public Dictionary<int, ForestFloor> AllForestFloors { get; set; }

        public int Placed { get; set; }
        public bool MushroomUsed { get; set; }
        public bool FeatherUsable { get; set; }
        public bool Squirrel { get; set; }
        public bool EndAfterRound { get; set; }
        public List<INSActionBase> PlayedActionList { get; set; }

        // ValueCopy flag (don't send)
        public bool Copy { get; set; }
        // stop flag for AI (don't send)
        public bool StopContinuing { get; set; }

        /// <summary>
        /// Created by GetZobrist or ValueCopy; building it needs PlayerGuidsSorted, RandGenerator
        /// and the piece catalogue, and it draws numbers from RandGenerator, so the moment it is
        /// first created changes later random draws.
        /// </summary>
        Zobrist zobrist { get; set; }

        public Zobrist GetZobrist()
        {
            if (zobrist == null)
            {
                zobrist = new Zobrist(this);
            }
            return zobrist;
        }

        public void SetZobristKey(ulong key)
        {
            // The hasher must already exist through GetZobrist or ValueCopy; otherwise this throws
            // NullReferenceException.
            zobrist.zobristKey = key;
        }

        public List<Guid> AwaitingEndTurnFromPlayers { get; set; }
        public List<Guid> MushroomPlayers { get; set; }
        public int CurrentRoundIndex { get; set; }
        public int CurrentRegularRoundIndex { get; set; }
        public int RandomSeed { get; set; }

        public Game()
        {
        }

        public Game(Game other)
        {
            other.ValueCopy(this);
        }

        /// <summary>
        /// Assigns most fields of gameCopy from this game; TurnSteps, GameSteps, PlayerOrder,
        /// PlayerOneID, PlayerTwoID, PreviousState and the piece cache are not assigned, so the
        /// target keeps its own values. Every collection read here, and RoundDescription, must be
        /// non-null.
        /// </summary>
        public void ValueCopy(Game gameCopy)
        {
            gameCopy.Copy = true;
            gameCopy.TIdPre = TIdPre;
            gameCopy.TIdPost = TIdPost;
            gameCopy.PlayerGuidsSorted = new List<Guid>(PlayerGuidsSorted);
            if (gameCopy.Players == null)
                gameCopy.Players = new Dictionary<Guid, Player>();
            // Players already in the target are overwritten in place through Player.ValueCopy;
            // missing ones are created with the Player copy constructor.
            foreach (var pair in Players)
            {
                if (gameCopy.Players.ContainsKey(pair.Key))
                {
                    pair.Value.ValueCopy(gameCopy.Players[pair.Key]);
                }
                else
                {
                    gameCopy.Players[pair.Key] = new Player(pair.Value);
                }
            }
            gameCopy.ForestPath = new List<int>(ForestPath);
            if (gameCopy.RoundDescription == null)
                gameCopy.RoundDescription = new ActiveRoundDescription();
            // Written into the target's existing description or a new one, so the two games never
            // share the description object.
            RoundDescription.ValueCopy(gameCopy.RoundDescription);
            gameCopy.GamePhase = this.GamePhase;
            gameCopy.RandGenerator = this.RandGenerator;
            gameCopy.AnimalTiles = new int[this.AnimalTiles.Length];
            for (int i = 0; i < this.AnimalTiles.Length; ++i)
                gameCopy.AnimalTiles[i] = this.AnimalTiles[i];

            if (gameCopy.AllForestFloors == null)
                gameCopy.AllForestFloors = new Dictionary<int, ForestFloor>();
            // Floors follow the same pattern as players: existing target floors are overwritten in
            // place, missing ones are copied with the ForestFloor copy constructor.
            foreach (var pair in AllForestFloors)
            {
                if (gameCopy.AllForestFloors.ContainsKey(pair.Key))
                {
                    pair.Value.ValueCopy(gameCopy.AllForestFloors[pair.Key]);
                }
                else
                {
                    gameCopy.AllForestFloors[pair.Key] = new ForestFloor(pair.Value);
                }
            }

            gameCopy.Placed = Placed;
            gameCopy.MushroomUsed = MushroomUsed;
            gameCopy.FeatherUsable = FeatherUsable;
            gameCopy.Squirrel = Squirrel;
            gameCopy.EndAfterRound = EndAfterRound;
            gameCopy.PlayedActionList = new List<INSActionBase>(PlayedActionList);
            gameCopy.MetaGameInfos = MetaGameInfos;
            gameCopy.NetworkGameInfos = NetworkGameInfos;
            gameCopy.Id = Id;
            gameCopy.StopContinuing = this.StopContinuing;
            // A target without a hasher gets one built from this game, and this game gets one if
            // it lacks it; each construction draws from RandGenerator. The tables and key are then
            // copied over, so the copy starts with the same key and tables.
            if (gameCopy.zobrist == null)
                gameCopy.zobrist = new Zobrist(this);
            if (this.zobrist == null)
                this.zobrist = new Zobrist(this);
            this.zobrist.ValueCopy(gameCopy.zobrist);
            gameCopy.AwaitingEndTurnFromPlayers = new List<Guid>();
            foreach (Guid id in AwaitingEndTurnFromPlayers)
                gameCopy.AwaitingEndTurnFromPlayers.Add(id);
            gameCopy.AwaitingInputFromPlayers = new List<Guid>();
            foreach (Guid id in AwaitingInputFromPlayers)
                gameCopy.AwaitingInputFromPlayers.Add(id);
            // Fresh lists hold the same action and id references, so later additions or removals
            // in either game's lists do not affect the other.
            gameCopy.UndoActionsBase = new List<ActionBase>();
            foreach (var act in UndoActionsBase)
                gameCopy.UndoActionsBase.Add(act);
            gameCopy.MushroomPlayers = new List<Guid>();
            foreach (var id in MushroomPlayers)
                gameCopy.MushroomPlayers.Add(id);
            gameCopy.CurrentRoundIndex = CurrentRoundIndex;
            gameCopy.CurrentRegularRoundIndex = CurrentRegularRoundIndex;
            gameCopy.CurrentPlayer = CurrentPlayer;
            gameCopy.RandomSeed = RandomSeed;
        }


    }
}
