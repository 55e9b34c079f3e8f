/*
 * Connects an AI player to the game logic in both directions. The Request methods pass the AI's
 * commands to GameLogicController, and the Interaction methods are the callbacks through which the
 * game hands a turn to the IINSAI held in Ai. ContinueGame moves play forward through
 * ActionController for the current player. Both game and Ai are read on every call, so they must
 * be set before any of these methods runs. Verbose controls the board printout made at the start
 * of each AI turn.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.AI;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model.Actions;
using garvoVo.BaseLogic.Tools;

namespace garvovo.Logic.INS.AI
{
    public class AIMessageManager : IINSMessageManager
    {
        public Game game { get; set; }
        public IINSAI Ai { get; set; }
        /// <summary>
        /// Set while ContinueGame is inside ActionController. A nested ContinueGame call made
        /// during that work returns at once instead of starting a second action.
        /// </summary>
        public bool RunningCommand;
        /// <summary>
        /// When false, PrintPlayerBoardAndStats returns immediately and InteractionPlayerTurn goes
        /// straight to the AI.
        /// </summary>
        public bool Verbose = true;

        public void ContinueGame()
        {
            if (RunningCommand)
            {
                return;
            }
            RunningCommand = true;
            // With nothing queued in the round, the next step is a fresh PlayerTurnAction. When
            // actions are waiting in EnqueuedActions, an OptionalAction runs instead. In both
            // cases it runs for the player at game.CurrentPlayer.
            if (this.game.RoundDescription.EnqueuedActions.Count == 0)
            {
                ActionController.DoFollowupAction(new PlayerTurnAction(), this.game, this.game.Players[this.game.CurrentPlayer], this);
            }
            else
            {
                ActionController.DoFollowupAction(new OptionalAction(), this.game, this.game.Players[this.game.CurrentPlayer], this);
            }
            RunningCommand = false;
        }



        public void RequestAIStopContinuing()
        {
            GameLogicController.RequestStopAIContinuing(this.game);
        }

        public void RequestAIResumeContinuing()
        {
            GameLogicController.RequestResumeAIContinuing(this.game);
        }

        public void DisplayAIThinking(string message)
        {
            // ConsoleColor is written out in full because the file imports both System and
            // garvoVo.BaseLogic.Tools, and each has a type of that name. The Tools colours Black
            // and White are used.
            ConsoleWriter.WriteLine(message, garvoVo.BaseLogic.Tools.ConsoleColor.Black, garvoVo.BaseLogic.Tools.ConsoleColor.White);
        }

        /// <summary>
        /// Each Request method forwards to the GameLogicController method of the same name. It
        /// passes the game first, this manager third, and then its own arguments unchanged.
        /// </summary>
        public void RequestEndTurn(Guid playerId)
        {
            GameLogicController.RequestEndTurn(this.game, playerId, this);
        }

        public void RequestExchangeTreasure(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
        {
            GameLogicController.RequestExchangeTreasure(this.game, playerId, this, fromTreasure, toTreasure);
        }

        public void RequestPlaceAnimal(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate)
        {
            GameLogicController.RequestPlaceAnimal(this.game, playerId, this, animalId, orientation, flipped, startCoordinate);
        }

        /// <summary>
        /// When the caller leaves fromPlayer out, it defaults to Guid.Empty (new Guid()).
        /// </summary>
        public void RequestPlacePiece(Guid playerId, int pieceId, int bagindex, int orientation, bool flipped, Coordinate startCoordinate,Guid fromPlayer = new Guid())
        {
            GameLogicController.RequestPlacePiece(this.game, playerId, this, pieceId, bagindex, orientation, flipped, startCoordinate, fromPlayer);
        }

        public void RequestPlaceSquirrel(Guid playerId, Coordinate startCoordinate,bool useNut)
        {
            GameLogicController.RequestPlaceSquirrel(this.game, playerId, this, startCoordinate,useNut);
        }

        public void RequestRefillBag(Guid playerId)
        {
            GameLogicController.RequestRefillBag(this.game, playerId, this);
        }

        public void RequestUndo(Guid playerId)
        {
            GameLogicController.RequestUndo(this.game, playerId, this);
        }

        public void InteractionEndTurn(Guid playerId)
        {
            // Hands the end of turn to Ai with the same game, this manager and the player id.
            Ai.DoEndTurn(this.game,this, playerId);
        }

        public void InteractionPlayerTurn(Guid playerId)
        {
            // Prints the board before the AI acts, so the printout shows the position the AI is
            // about to play on. Players are looked up by the same Guid the AI receives.
            PrintPlayerBoardAndStats(this.game, this.game.Players[playerId]);
            Ai.DoPlayerTurn(this.game,this,playerId);
        }

        public void DisplayAITakeover(Guid surrenderId)
        {
            
        }

        public void DisplayFloorCompleted(Guid playerId)
        {
            
        }

        public void DisplayForestSectionCompleted(Guid playerId, int sectionIndex, int[] newTreasures)
        {
            
        }

        public void DisplayPlaceAnimalPiece(Guid playerId, int animalId, int orientation, bool flipped, Coordinate startCoordinate, int[] newTreasures)
        {
            
        }

        public void DisplayPlacePiece(Guid playerId, int pieceId, int bagIndex, int orientation, bool flipped, Coordinate startCoordinate, Guid fromPlayerId, Coordinate holeCoordinate)
        {
        }

        public void DisplayPlaceSquirrel(Guid playerId, Coordinate startCoordinate, bool useNut)
        {
        }

        public void DisplayRefillBag(Guid playerId, List<int> newpieces)
        {
        }

        public void DisplayTreasureEarned(Guid playerId, TreasureType treasureType, int amount)
        {
        }

        public void DisplayTreasureUsed(Guid playerId, TreasureType treasureType, int amount)
        {
        }

        public void DisplayExchangeTreasure(Guid playerId, TreasureType fromTreasureType, int fromAmount, TreasureType toTreasureType, int toAmount)
        {
        }

        public void DisplayFocusPlayer(Guid playerId,bool newTurn)
        {
        }

        public void DisplayVictory(List<KeyValuePair<Guid, float>> scoreorder)
        {
            
        }

        /// <summary>
        /// Walks the player's forest floor from y = 7 down to 0, and x = 0 to 8 within each row,
        /// matching the 9 by 8 layout of BB9x8 so that row 7 comes out first. The floor is found
        /// through player.BoardId in game.AllForestFloors.
        /// </summary>
        public void PrintPlayerBoardAndStats(Game game, Player player)
        {
            if (!Verbose) return;
            ForestFloor floor = game.AllForestFloors[player.BoardId];
            for (int y = 7; y >= 0; y--)
            {
                for (int x = 0; x < 9; x++)
                {
                    // block comes from the floor's own BlockNumber, not from BB9x8.blockNumber,
                    // and indexes ALL3x6BLOCKS below.
                    int block = floor.BlockNumber(x, y);
                    if (BB9x8.SquareOn(floor.OccupiedBB, x, y))
                    {
                        // True only when every square of this square's block is covered.
                        bool occupied = (floor.OccupiedBB & BB9x8.ALL3x6BLOCKS[block]) == BB9x8.ALL3x6BLOCKS[block];
                        // An occupied square is sorted by the first mask that contains it. A
                        // visible treasure is checked before an open hole, and anything else falls
                        // to the last branch.
                        if (BB9x8.SquareOn(floor.VisibleTreasuresBB, x, y))
                        {

                        }
                        else if (BB9x8.SquareOn(floor.OpenholesBB, x, y))
                        {

                        }
                        else
                        {

                        }
                    }
                }
                switch (y)
                {
                    case 0: break;
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                    case 7:
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
