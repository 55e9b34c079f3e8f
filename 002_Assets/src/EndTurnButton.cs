/*
 * Drives the end-turn button. Activate and Deactivate record whose turn it is and set the button's
 * interactivity. EndTurn sends the end-turn request and resets the related screen state. A
 * coroutine animates the button while it stays active: either a jump of AnimatedButton or a scale
 * pulse of this object. The tutorial can block both enabling and animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using garvoVo.Logic.INS.Model;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

public class EndTurnButton : zfMonoBehaviourSingleton<EndTurnButton>
{
    #region Public Fields

    public Button Button;
    public Transform AnimatedButton;
    public bool Jumping;
    public float JumpHeight;
    public AnimationCurve curve;

    #endregion

    #region Private Fields
    /// <summary>
    /// Stored so that UpdateState can activate again for the same player.
    /// </summary>
    private System.Guid currentPlayer;

    #endregion

    #region Public Methods

    public bool AnimationActive = true;

    public bool Active { get; set; }

    public void Activate(System.Guid playerId)
    {
        // Active and the player are set before the tutorial check, so a blocked button still
        // counts as active for EndTurn and UpdateState.
        this.Active = true;
        this.currentPlayer = playerId;

        if(!TutorialHelper.Instance.IsEndTurnAllowed())
        {
            return;
        }

        Button.interactable = true;

        SetAnimationActive(this.AnimationActive);
    }

    public void Deactivate()
    {
        this.Active = false;
        Button.interactable = false;
    }

    public void UpdateState()
    {
        if (this.Active)
        {
            // Re-applies the last active state, which runs the tutorial check again for the stored
            // player.
            Activate(this.currentPlayer);
        }
        else
        {
            Deactivate();
        }
    }

    public void EndTurn()
    {
        // Ignored while inactive, so clicks after the first do nothing until the button is
        // activated again.
        if (!Active)
        {
            return;
        }

        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        var data = GameHolder.Instance.GetCurrentGameData().Data;
        MainGameScreenManager.Instance.AllowDragging(false);

        if (TradeBoardManager.Instance.Shown)
        {
            TradeBoardManager.Instance.CancelTrade();
        }

        VisitorsManager.Instance.ResetSquirrelTimer(false);
        // Ends the turn of the first awaiting player, not the stored currentPlayer.
        MessageManager.Instance.RequestEndTurn(data.AwaitingInputFromPlayers[0]);
        // AnimationActive goes back to true, so the next Activate animates again.
        Deactivate();
        AnimationActive = true;
        MainGameScreenManager.Instance.UpdateUndoButton(false);
        TileControlManager.Instance.PlaceBack();
    }

    public void SetAnimationActive(bool active)
    {
        // The flag is stored even when the tutorial blocks, so a later Activate uses it.
        this.AnimationActive = active;
        if (!TutorialHelper.Instance.IsEndTurnAllowed())
        {
            return;
        }

        // coroutineRunning is set only by Jump, so it guards against starting a second jump loop.
        if (this.AnimationActive && !this.coroutineRunning)
        {
            if (Jumping)
            {
                this.StartCoroutine(Jump());
            }
            else
            {
                this.StartCoroutine(Pulse());
            }
        }
    }

    #endregion

    #region Private Fields

    private bool coroutineRunning = false;

    #endregion

    #region Private Methods

    private IEnumerator Jump()
    {
        this.coroutineRunning = true;
        // The loop ends once the button is deactivated or animation is turned off, checked once
        // per 1.2 second cycle.
        while (this.Active && this.AnimationActive)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("ButtonJumping");
            this.AnimatedButton.localPosition = Vector3.zero;
            // The button is reset to zero first, so relative moves cannot drift. Each cycle rises
            // by JumpHeight over 0.2 s, then falls by JumpHeight with a bounce over 0.6 s, within
            // the 1.2 s wait.
            Go.to(this.AnimatedButton, 0.2f, new GoTweenConfig().setEaseType(GoEaseType.SineOut).localPosition(new Vector3(0, JumpHeight), true).onComplete((onComplete1) =>
            {
                Go.to(this.AnimatedButton, 0.6f, new GoTweenConfig().setEaseType(GoEaseType.BounceOut).localPosition(new Vector3(0, -JumpHeight), true));
            }));

            yield return new WaitForSeconds(1.2f);
        }
        // Cleared so a later SetAnimationActive can start a new jump loop.
        this.coroutineRunning = false;
    }

    private IEnumerator Pulse()
    {
        float timer = 0.0f;
        int direction = 1;
        float speed = 1.5f;
        float targetScale = 1.2f;
        while (Active && this.AnimationActive)
        {
            // The timer moves 1.5 per second and reverses at 0 and 1, so one grow or shrink takes
            // about 0.67 s.
            timer += Time.deltaTime * direction * speed;
            // The scale runs from 1 to 1.2 as the curve value runs from 0 to 1. For example, a
            // curve value of 0.5 gives a scale of 1.1.
            this.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, this.curve.Evaluate(timer));

            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
            {
                direction *= -1;
            }
            yield return 0;
        }

        // After the loop stops, the timer falls at 1 per second down to 0, easing the scale back
        // toward normal.
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            this.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, this.curve.Evaluate(timer));

            yield return 0;
        }
    }

    #endregion
}
