/*
 * Tutorial menu that greys out completed tutorials, starts a tutorial after a loading transition
 * and opens a manual document.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMenuManager : zfMonoBehaviourSingleton<TutorialMenuManager>
{
	public Image[] TutorialImage;

	public void Init()
	{
		for (int i = 0; i < TutorialImage.Length; i++)
		{
			// A tutorial counts as done when the PlayerPrefs key Tutorial plus its index, such as
			// Tutorial0, holds 1.
			if (PlayerPrefs.GetInt("Tutorial" + i, 0) == 1)
			{
				TutorialImage[i].color = new Color(0.5f, 0.5f, 0.5f);
			}
		}
	}

	public void StartTutorial(int index)
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		MonoBehaviourSingleton<SoundManager>.Instance.Stop("Theme");
		MonoBehaviourSingleton<SoundManager>.Instance.StartPlayingGameMusic();
		// The tutorial starts only in the transition's completion callback, after the music
		// switch.
		zfTransitionQueueManager.Instance.Play("ToLoadingScreen", delegate
		{
			MessageManager.Instance.DisplayStartTutorial(index);
		});
	}

	public void OpenManual()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		Application.OpenURL("https://manuals.example/rules/game_manual_gb.pdf");
	}
}
