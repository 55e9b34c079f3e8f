/*
 * Plays the start, turn and last-round overlays, each returning a promise that resolves when the
 * overlay is done. The start animation is a timeline of tweens and delayed calls measured in units
 * of GUIMovementDuration. Turn and last-round overlays share one queue through OverlayPromise, so
 * each waits for the one before it.
 */
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class INSOverlaysManager : GameOverlaysManager
{
	public zfUGUITweener StartGameV;
	public zfUGUITweener StartGameS;
	public zfUGUITweener[] StartGamePlayers;
	public Transform StartGameTopPlayers;
	public Transform StartGameBottomPlayers;

	public Image Black;
    public Text LastRound;
    public Text UseAllYourNuts;

	public Promise OverlayPromise;

	public override Promise DoStartAnimation(List<IBasePlayerBase> players)
	{
		Deferred def = new Deferred();

		// Players are mapped by index onto the name, image and tweener arrays, which need at least
		// players.Count entries.
		for(int i = 0; i < players.Count; i++)
		{
			StartPlayerNameTexts[i].text = players[i].Name;

			// i is copied so each asynchronous picture callback writes to its own slot, not the
			// loop's final value.
			int index = i;

			zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(players[i].ImageUrl).Done(d => { StartPlayerImages[index].texture = d.Item2; });
		}

		Go.to(Black, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().colorProp("color", new Color(0, 0, 0, 0.25f)));

		// With G = GUIMovementDuration and D = DisplayTime, this drift lasts 4G + 2DG, the whole
		// sequence. For example, G = 0.5 and D = 2 give 2 + 2 = 4 s, after which the row snaps
		// back to zero.
		Go.to(StartGameTopPlayers, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4f + DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, new GoTweenConfig().localPosition(new Vector3(100, 0), true).onComplete(onComplete1 =>
		{
			StartGameTopPlayers.localPosition = Vector3.zero;
		}));

		Go.to(StartGameBottomPlayers, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4f + DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, new GoTweenConfig().localPosition(new Vector3(-100, 0), true).onComplete(onComplete1 =>
		{
			StartGameBottomPlayers.localPosition = Vector3.zero;
		}));

		StartGameV.StartTransition("Enter");
		StartGameS.StartTransition("Enter");

		// Timeline: players enter at G, leave at 2G + 2DG, banner and dimming leave at 3G + 2DG,
		// and everything resets and resolves at 4G + 2DG.
		Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, () =>
		{
			for (int i = 0; i < players.Count; i++)
			{
				StartGamePlayers[i].StartTransition("Enter");
			}
		});

		Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f + DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
		{
			for(int i = 0; i < players.Count; i++)
			{
				StartGamePlayers[i].StartTransition("Exit");
			}
		});

		Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 3f + DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
		{
			StartGameV.StartTransition("Exit");
			StartGameS.StartTransition("Exit");

			Go.to(Black, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().colorProp("color", Color.clear));
		});

		Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4f + DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
		{
			for (int i = 0; i < players.Count; i++)
			{
				// A running transition is cancelled before jumping to Reset, so the next start
				// animation begins from the initial state.
				StartGamePlayers[i].CancelTransition();
				StartGamePlayers[i].GoToTransition("Reset");
			}

			def.Resolve();
		});

		return def.Promise();
	}

	public override Promise DoTurnAnimation(string playername, Texture playerimage)
	{
		Deferred def = new Deferred();

		System.Action action = () =>
		{
			TurnPlayerNameText.text = playername;
			TurnPlayerImage.texture = playerimage;
			
			zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterNewTurn", () =>
			{
				Run.After(DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
				{
					zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitNewTurn");

					// Resolves as the exit transition starts, so a queued overlay may begin while
					// this one is still leaving.
					def.Resolve();
				});
			});
		};

		// With nothing queued, the overlay runs at once.
		if (OverlayPromise == null)
		{
			OverlayPromise = def.Promise();
			action();
		}
		else
		{
			// Set before waiting so the next overlay waits for this one and not for the earlier
			// one.
			Promise previous = OverlayPromise;
			OverlayPromise = def.Promise();
			previous.Done(() =>
			{
				action();
			});
		}

		return def.Promise();
	}

    public Promise DoLastRoundAnimation()
    {
        Deferred def = new Deferred();

        System.Action action = () =>
        {
            // The localized text may hold two parts split by a colon. "A:B" puts A in LastRound
            // and B in UseAllYourNuts; without a colon both labels keep their current text.
            if (I2.Loc.ScriptLocalization.Get("actioncall_last_round").Contains(":"))
            {
                LastRound.text = I2.Loc.ScriptLocalization.Get("actioncall_last_round").Split(':')[0];
                UseAllYourNuts.text = I2.Loc.ScriptLocalization.Get("actioncall_last_round").Split(':')[1];
            }

            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterLastRound", () =>
            {
                Run.After(DisplayTime * zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, () =>
                {
                    // Unlike the turn overlay, this resolves only after the exit transition
                    // completes.
                    zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitLastRound", () => def.Resolve());
                });
            });
        };

        // This is the same queue the turn overlay uses, so the two kinds of overlay wait for each
        // other in call order.
        if (OverlayPromise == null)
        {
            OverlayPromise = def.Promise();
            action();
        }
        else
        {
            Promise previous = OverlayPromise;
            OverlayPromise = def.Promise();
            previous.Done(() =>
            {
                action();
            });
        }

        return def.Promise();
    }
}
