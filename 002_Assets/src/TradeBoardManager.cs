using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the view of the trading window
/// </summary>
public class TradeBoardManager : zfMonoBehaviourSingleton<TradeBoardManager> {
    public Animator animator;
    public Image InputImage;
    public Image OutputImage;
    public Text InputText;
    public Text OutputText;
    public GameObject RaycastBlocker;

    public bool Shown;

    private TreasureType input;
    private TreasureType output;

    public Sprite[] sprites = new Sprite[4];

    /// <summary>
    /// Offers a trade to the player, shows a window to accept
    /// </summary>
    /// <param name="input">The asked exchange treasure</param>
    /// <param name="output">The offered exchange treasure</param>
    public void OfferTrade(TreasureType input, TreasureType output) {
        this.input = input;
        this.output = output;
        Shown = true;

        // sprites is indexed by the treasure's enum value, so it needs one entry per treasure
        // type.
        InputImage.sprite = sprites[(int)input];
        OutputImage.sprite = sprites[(int)output];
        // For an input above the output the asked amount is 1, otherwise 2 raised to the
        // difference; input 0 with output 2 asks for 4.
        InputText.text = ((int)input) > ((int)output) ? "1" : "" + Mathf.Pow(2, ((float)output - (float)input));
        OutputText.text = "1";

        animator.Play("Trade_Board_Animation_In");
        RaycastBlocker.GetComponent<FadeInAndOut>().FadeIn();
    }

    /// <summary>
    /// Confirms the trade and hides the window afterwards
    /// </summary>
    public void ConfirmTrade() {
        Shown = false;
        // Dragging is turned off before the exchange request is sent.
        MainGameScreenManager.Instance.AllowDragging(false);
        VisitorsManager.Instance.ResetSquirrelTimer(false);
        MessageManager.Instance.RequestExchangeTreasure(
            MainGameScreenManager.Instance.PlayerInfos[0].PlayerId,
            input,
            output);
        animator.Play("Trade_Board_Animation_Out");
        RaycastBlocker.GetComponent<FadeInAndOut>().FadeOut();
    }

    /// <summary>
    /// Cancels the trade offer and hides the window
    /// </summary>
    public void CancelTrade() {
        Shown = false;
        animator.Play("Trade_Board_Animation_Out");
        RaycastBlocker.GetComponent<FadeInAndOut>().FadeOut();
    }
}
