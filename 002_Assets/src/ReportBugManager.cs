/*
 * Drives a feedback panel. Show or ShowWithoutPromise fills the prompt, opens the panel with an
 * "Enter" transition and records an analytics event. Hide closes the panel, and Send hides it and
 * then acts on the typed text a tenth of a second later. Certain exact texts run the two assigned
 * Action fields or toggle debug flags; any other text is logged and uploaded, followed by a
 * thank-you or error notice. Only Show creates the Deferred that an upload completion resolves.
 * With a controller, the selection moves into the panel on open and returns to lastSelected on
 * close.
 */
using Assets._GarvoVoSharedScripts.Amplitude;
using Assets._GarvoVoSharedScripts.Amplitude.Events;
using I2.Loc;
using Promises;
using System;
using UnityEngine;
using UnityEngine.UI;
using _GarvoVoLibs;

public class ReportBugManager : zfMonoBehaviourSingleton<ReportBugManager>
{
	public InputField AdditionalInfo;

	public Action AutoMatchMakeAction;

    public Action AchievementTestAction;

	public bool Shown { get; private set; }

	public Text InitialMessage;

	/// <summary>
	/// Created by Show and resolved after an upload finishes, whether it succeeded or failed; if
	/// only ShowWithoutPromise has been used it stays null, so the resolve is skipped.
	/// </summary>
	private Deferred def;

	public GameObject lastSelected;

	public void Start()
	{
	}

	public Promise Show(string message = null)
	{
		if (InitialMessage != null)
		{
			if (message == null)
			{
				InitialMessage.text = ScriptLocalization.Get("Feedback text");
			}
			else
			{
				InitialMessage.text = message;
			}
		}
		Shown = true;
		// Each call replaces the previous Deferred, so a promise returned by an earlier Show is
		// not resolved by later uploads.
		def = new Deferred();
		GetComponent<zfUGUITweener>().StartTransition("Enter");
		AdditionalInfo.text = string.Empty;
		if (AmplitudeManager.Instance != null)
		{
			AmplitudeManager.Instance.SendAmplitudeEvent(new Customer_Support_Displayed("customer_support_button", "null"));
		}
		if (InputTypeHelper.Controller)
		{
			lastSelected = InputTypeHelper.Instance.GetCurrentSelectedGameObject();
			InputTypeHelper.Instance.SetNextSelectedGameObject(AdditionalInfo.transform.parent.gameObject);
		}
		return def.Promise();
	}

	public void ShowWithoutPromise(string message = null)
	{
		if (InitialMessage != null)
		{
			if (message == null)
			{
				InitialMessage.text = ScriptLocalization.Get("Feedback text");
			}
			else
			{
				InitialMessage.text = message;
			}
		}
		Action action = delegate
		{
			if (AmplitudeManager.Instance != null)
			{
				AmplitudeManager.Instance.SendAmplitudeEvent(new Customer_Support_Displayed("customer_support_button", "null"));
			}
			Shown = true;
			GetComponent<zfUGUITweener>().StartTransition("Enter");
			AdditionalInfo.text = string.Empty;
		};
		// When the parental lock is both enabled and on, the panel opens only through
		// ParentalLockManager's Init callback; otherwise it opens at once, and the selection
		// change below runs in either case.
		if (ParameterHolder.Instance.UseParentalLock && ParameterHolder.Instance.ParentalLockOn)
		{
			ParentalLockManager.Instance.Init(action);
		}
		else
		{
			action();
		}
		if (InputTypeHelper.Controller)
		{
			lastSelected = InputTypeHelper.Instance.GetCurrentSelectedGameObject();
			InputTypeHelper.Instance.SetNextSelectedGameObject(AdditionalInfo.transform.parent.gameObject);
		}
	}

	public void Hide()
	{
		Shown = false;
		GetComponent<zfUGUITweener>().StartTransition("Exit");
		if (InputTypeHelper.Controller)
		{
			InputTypeHelper.Instance.SetNextSelectedGameObject(lastSelected);
		}
	}

	public void Send()
	{
		Hide();
		// The text is read inside the delayed callback, after Hide; the field still holds the
		// typed text because only the show paths clear it.
		Run.After(0.1f, delegate
		{
			if (AdditionalInfo.text == "testerai")
			{
				AutoMatchMakeAction();
			}
            else if (AdditionalInfo.text == "testerachievement")
            {
                AchievementTestAction();
            }
			else if (AdditionalInfo.text == "\\debugshowsrgui")
			{
				SRManager._.ShowDebugGui = true;
			}
			else if (AdditionalInfo.text == "\\debuglog")
			{
				ParameterHolder._.DebugBuild = !ParameterHolder._.DebugBuild;
				LoadingBlockerManager._.ShowBlock("Debuglog: " + ParameterHolder._.DebugBuild, ScriptLocalization.Get("Ok"), LoadingBlockerManager._.HideBlock);
			}
			else
			{
				Db.Log(AdditionalInfo.text);
				// The upload gets the current game ID, the text and the game prefix, and the
				// Always handler resolves the Show promise after either outcome.
				Db.TryUploadLog(zfMonoBehaviourSingleton<LPManager>.Instance.CurrentGameID, AdditionalInfo.text, garvoVoIdentityManager.Instance.GamePrefix).Done(delegate
				{
					LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Thankyou bugreport"), ScriptLocalization.Get("Ok"), delegate
					{
						LoadingBlockerManager.Instance.HideBlock();
					});
				}).Fail(delegate (string s)
				{
					SoundManager.Instance.Play("Error");
					LoadingBlockerManager.Instance.ShowBlock(ScriptLocalization.Get("Error bugreport") + s, ScriptLocalization.Get("Ok"), delegate
					{
						LoadingBlockerManager.Instance.HideBlock();
					});
				})
				.Always(delegate
				{
					if (def != null)
					{
						def.Resolve();
					}
				});
			}
		});
	}
}
