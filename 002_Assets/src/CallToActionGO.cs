/*
 * Chooses and shows a localized prompt that tells the local player what to do next, or whose turn
 * it is. UpdateText reads the game phase, the players the game is waiting on and the first player
 * info's tile state, and passes a short key to SetText. SetText prefixes the key with Tag to look
 * up the localized string, inserts a player name when one is given, and dims the prompt that names
 * another player.
 */
using System.Linq;
using garvoVo.Logic.INS.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CallToActionGO : MonoBehaviour
{
    public Text Text;
    public string Tag;

    public void Init()
    {
        Text.text = string.Empty;
    }

    /// <summary>
    /// An empty key clears the text. Any other key is looked up as Tag, an underscore and the key,
    /// so Tag "cta" with key "end_turn" looks up "cta_end_turn". When there are no extra arguments,
    /// params still passes an empty array rather than null, so the Format branch runs with nothing
    /// to insert.
    /// </summary>
    public void SetText(string text, params string[] parameters)
    {
        if(text == string.Empty)
        {
            Text.text = string.Empty;
        }
        else if(parameters != null)
        {
            Text.text = string.Format(ScriptLocalization.Get(Tag+"_"+text), parameters);
        }
        else
        {
            Text.text = ScriptLocalization.Get(Tag + "_" + text);
        }

        // The color stays set between calls. The "players_turn" prompt is drawn at three-quarter
        // opacity, and every other key resets the text to opaque white.
        if(text == "players_turn")
        {
            Text.color = new Color(1f, 1f, 1f, 0.75f);
        }
        else
        {
            Text.color = Color.white;
        }

        return;
    }

    public void UpdateText(Game game)
    {
        // During the tutorial the text is left exactly as it was.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InTutorial)
            return;

        // This branch runs only when the first player info is among the awaited players and is not
        // an AI. Otherwise the prompt names the first awaited player, or clears when nobody is
        // awaited.
        if (game.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId) &&
            !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).IsAI)
        {
            if (game.GamePhase == GamePhase.EndPhase)
            {
                // FocusPlayer is compared with player ids and also indexes Players, so Players is
                // keyed by the same id.
                SetText("players_board", game.Players[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.FocusPlayer].Name);
            }
            else
            {
                if (game.GamePhase == GamePhase.LastRoundPhase)
                {
                    SetText("last_round");
                }
                else
                {
                    if (game.GamePhase == GamePhase.PlayerTurnPhase)
                    {
                        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.FocusPlayer == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId)
                        {
                            // Own board in the turn phase: no tile placed and the squirrel unused
                            // asks for a tile or the squirrel. One tile placed leads to the
                            // mushroom, feather or end-turn prompts. Any other case asks to end
                            // the turn, including zero tiles after the squirrel has been used.
                            if (game.Placed == 0 && !game.Squirrel)
                            {
                                SetText("tile_squirrel");
                            }
                            else if (game.Placed == 1)
                            {
                                if (game.MushroomUsed)
                                {
                                    // In a two-player game with exactly one mushroom player, the
                                    // bush prompt replaces the player prompt.
                                    if (game.Players.Count == 2 && game.MushroomPlayers.Count == 1)
                                    {
                                        SetText("tile_bush");
                                    }
                                    else
                                    {
                                        SetText("tile_player");
                                    }
                                }
                                else if (game.FeatherUsable)
                                {
                                    SetText("tile_end_turn");
                                }
                                else
                                {
                                    SetText("end_turn");
                                }
                            }
                            else
                            {
                                SetText("end_turn");
                            }
                        }
                        else
                        {
                            SetText("players_board", game.Players[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.FocusPlayer].Name);
                        }
                    }
                    else
                    {
                        // In any other phase the awaited local player sees no prompt.
                        SetText(string.Empty);
                    }
                }
            }
        }
        else
        {
            if (game.AwaitingInputFromPlayers.Count > 0)
            {
                // Only the first awaited player is named, even when several are awaited.
                SetText("players_turn", game.Players[game.AwaitingInputFromPlayers[0]].Name);
            }
            else
            {
                SetText(string.Empty);
            }
        }
    }
}
