/*
 * Plays the animated visitors (animals, a squirrel and a ball) that appear around the game board.
 * A per-frame countdown decides when to try spawning the squirrel. The squirrel only spawns onto a
 * board square that holds both a visible treasure and a nut. It hides that square's treasure token
 * while it plays and restores the token later. The squirrelShown flag allows at most one squirrel
 * until the timer is reset for a new turn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;
using System.Linq;

public class VisitorsManager : zfMonoBehaviourSingleton<VisitorsManager>
{
    [SerializeField]
    private Animator[] Visitors;

    [SerializeField]
    private Animator Squirrel;
    [SerializeField]
    private RectTransform SquirrelTrans;
    [SerializeField]
    private RectTransform NutTrans;
    [SerializeField]
    private Animator Ball;

    /// <summary>
    /// Counted down once per frame; Update only acts on the frame it reaches exactly zero, so after
    /// going negative it stays inert until ResetSquirrelTimer sets it again.
    /// </summary>
    [SerializeField]
    private int SquirrelTimer;

    [SerializeField]
    private bool squirrelShown;

    // Update is called once per frame
    public void Update()
    {
        SquirrelTimer--;
        if (SquirrelTimer == 0 && !squirrelShown)
        {
            TryShowSquirrel();
        }
    }

    public void Init()
    {
        ResetSquirrelTimer(true);
    }

    public void ShowVisitor(AnimalType type)
    {
        // The visitor index is the enum value minus 61, e.g. 63 gives index 2, sound "Animal2",
        // and needs at least three animators.
        if (Visitors.Length > (int)type - 61)
        {
            if (type == AnimalType.Fox4)
            {
                // Fox4's sound is deferred through Run.After instead of playing at once.
                Run.After(1, () => MonoBehaviourSingleton<SoundManager>.Instance.Play("Animal" + ((int)type - 61)));
            }
            else
            {
                MonoBehaviourSingleton<SoundManager>.Instance.Play("Animal" + ((int)type - 61));
            }
            Visitors[(int)type - 61].Play("Visit");
        }
    }

    public void ShowSquirrel(Coordinate nutSpawnCoordinate, Transform token)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("IdleSquirrel");

        Vector3 newSquirrelPos = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.GetPosition(nutSpawnCoordinate);
        
        // Keeps the target's x but the squirrel's current y, so the return tween drops the
        // squirrel straight down onto the nut square's column.
        Vector3 startingPos = new Vector3(newSquirrelPos.x, SquirrelTrans.position.y);

        SquirrelTrans.position = newSquirrelPos;
        Squirrel.Play("Show_Nut_Animation");

        token.gameObject.SetActive(false);

        Go.to(SquirrelTrans, 1f, new GoTweenConfig()
            .setEaseType(GoEaseType.Punch)
            .scale(1.5f, false));

        // Duration is the square root of the local vertical distance divided by 10, e.g. a
        // distance of 100 gives 1 second.
        Go.to(SquirrelTrans, Mathf.Sqrt(transform.InverseTransformVector(newSquirrelPos - startingPos).y) / 10f, new GoTweenConfig()
            .setEaseType(GoEaseType.BounceOut)
            .position(startingPos, false)
            .onComplete(tween =>
            {
                Run.After(UnityEngine.Random.Range(1f, 3f), () => {
                    Squirrel.Play("Visit");

                    Run.After(5, () => {
                        // A Unity null check skips tokens destroyed during the delay.
                        if (token != null)
                            token.gameObject.SetActive(true); 
                    });

                });
            }));

        // Set immediately, before the tweens finish, so Update cannot start a second squirrel.
        squirrelShown = true;
    }

    public void TryShowSquirrel()
    {
        if (GameHolder.Instance.GetCurrentGameData() == null)
            return;

        if (!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsIdleSquirrelSpawnAllowed())
            return;

        var gameData = GameHolder.Instance.GetCurrentGameData().Data;

        // Spawns only while the local player's own board is displayed and the game is waiting on
        // that player's input.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board != zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].Board
            || !gameData.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId))
            return;

        List<Coordinate> validCoords = new List<Coordinate>();

        var visibleTreasure = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.GetForestFloor(gameData).VisibleTreasuresBB;
        var nuts = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.GetForestFloor(gameData).NutsBB;

        // Scans the 9x8 grid for squares flagged in both the visible-treasure and nut bitboards.
        for (int y = 0; y < 8; y++)
        {
            for (int x = 0; x < 9; x++)
            {
                if (BB9x8.SquareOn(visibleTreasure, x, y) && BB9x8.SquareOn(nuts, x, y))
                {
                    validCoords.Add(new Coordinate(x, y));
                }
            }
        }

        if (validCoords.Count > 0)
        {
            Coordinate newSquirrelCoord = validCoords[UnityEngine.Random.Range(0, validCoords.Count)];
            Vector3 newSquirrelPos = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.GetPosition(newSquirrelCoord);

            // A 1x1 rectangle centred on the square's position, used to find the treasure token
            // drawn there.
            Rect rectSquirrel = new Rect((Vector2)newSquirrelPos - Vector2.one * 0.5f, Vector2.one);

            Transform validToken = null;
            foreach (Transform token in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.TreasureTokensContent)
            {
                // If several tokens fall inside, the last one iterated wins.
                if (rectSquirrel.Contains(token.position))
                {
                    validToken = token;
                }
            }

            if (validToken != null)
            {     

                ShowSquirrel(newSquirrelCoord, validToken);
            }
        }
    }

    public void ResetSquirrelTimer(bool newTurn = false)
    {
        // Only a new turn clears the flag, so a plain reset restarts the countdown but keeps an
        // already-shown squirrel blocking further spawns.
        if (newTurn)
            squirrelShown = false;

        // The integer overload excludes the upper bound, giving 1800 to 3599 frames.
        SquirrelTimer = UnityEngine.Random.Range(1800, 3600);
    }

    public void ThrowBall()
    {
        Ball.Play("Visit");
    }
}
