/*
 * Shows the current regular round in a UI text: "0" after Init, then the game's zero-based round
 * index plus one.
 */
using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.UI;

public class BootGO : MonoBehaviour
{
    [SerializeField]
    private Text RoundIndicator;

    public void Init()
    {
        RoundIndicator.text = "0";
    }

    public void UpdateContent(Game game)
    {
        RoundIndicator.text = (game.CurrentRegularRoundIndex + 1).ToString();
    }
}
