/*
 * Draws three debug buttons with immediate-mode GUI: two put the player into or out of the fast
 * queue, and one shows account merge info. A flag tracks whether the player is queued. On
 * platforms other than the Windows editor and the Windows, Linux and macOS players, losing focus
 * or pausing while queued and online sends a leave-queue signal. That signal leaves the flag set.
 */
using _GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.Base.garvoVoMessaging;
using UnityEngine;

public class FastQueueMatchMakingManager : MonoBehaviour
{
	/// <summary>
	/// Set only by the two queue buttons and read by the focus and pause handlers.
	/// </summary>
	private bool isInFastQueue;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnGUI()
	{
		if (GUI.Button(new Rect(0f, 0f, 100f, 20f), "JoinFastQueue"))
		{
			MessageManager.GameHub.FastQueue(new BoolSignal(value: true));
			isInFastQueue = true;
		}
		if (GUI.Button(new Rect(0f, 20f, 100f, 20f), "LeaveFastQueue"))
		{
			MessageManager.GameHub.FastQueue(new BoolSignal(value: false));
			isInFastQueue = false;
		}
		if (GUI.Button(new Rect(0f, 40f, 100f, 20f), "Get Merge Infos"))
		{
			// The reply's account name and key appear in a blocker, and its localized Ok button
			// hides the blocker again.
			NetHelpers.AccountMergeInfos().Done(delegate(MergeKeySetReply signal)
			{
				zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock("AccName: " + signal.AccountMergeKeySet.AccountName + " / Key: " + signal.AccountMergeKeySet.Key, I2.Loc.ScriptLocalization.Get("Ok"), delegate
				{
					zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
				});
			});
		}
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.LinuxPlayer && Application.platform != RuntimePlatform.OSXPlayer && !focusStatus && isInFastQueue && zfMonoBehaviourSingleton<SRManager>._.IsOnline)
		{
			MessageManager.GameHub.FastQueue(new BoolSignal(value: false));
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.LinuxPlayer && Application.platform != RuntimePlatform.OSXPlayer && pauseStatus && isInFastQueue && zfMonoBehaviourSingleton<SRManager>._.IsOnline)
		{
			MessageManager.GameHub.FastQueue(new BoolSignal(value: false));
		}
	}
}
