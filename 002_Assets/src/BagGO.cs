/*
 * Drives the bag's info cards: ShowInfo and HideInfo slide, scale and fade a card in or out, while
 * the exchange variants fade a matching canvas group. activeInfo holds the shown card index, with
 * -1 for none, so ShowFullInfo can hide the previous card first. Each show or hide destroys the
 * running tweens on its target and shortens the new tween by how far those had come, so reversing
 * midway takes only the time needed to get back. In desktop view the card tweens are skipped, but
 * activeInfo is still tracked and exchange infos still fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using garvoVo.Logic.INS.Model;

public class BagGO : MonoBehaviour
{
	public Image Image;
	public Sprite BagOpen;
	public Sprite BagClosed;
	public Sprite MushroomInfo2Players;
	public Sprite MushroomInfo3To4Players;
	public Image DesktopInfo;
	public Sprite DesktopInfo2Players;
	public Sprite DesktopInfo3To4Players;
	public Transform[] Infos;
	public CanvasGroup[] ExchangeInfos;
	public Button HelpButton;

	private bool open;
	private int activeInfo = -1;
	/// <summary>
	/// Init creates one tween per card, so Infos needs at least four entries.
	/// </summary>
	private GoTween[] tweens = new GoTween[4];

	public void Init()
	{
		SetOpen(false);

		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i] =
				new GoTween(
					Infos[i],
					0.5f,
					new GoTweenConfig()
						.setDelay(0.25f)
						.setEaseType(GoEaseType.BackIn)
						.localPosition(
							new Vector3(-2.5f, 95)
						)
				);
		}

		HelpButton.GetComponentInChildren<Animator>().Play("Idle");
	}

	public void UpdateContent(Game game)
	{
		// Card 2 and the desktop info pick their artwork by player count: two players versus three
		// or more.
		Infos[2].GetComponent<Image>().sprite = (game.Players.Count == 2 ? MushroomInfo2Players : MushroomInfo3To4Players);
		DesktopInfo.sprite = game.Players.Count == 2 ? DesktopInfo2Players : DesktopInfo3To4Players;

		// Outside the tutorial the help button keeps highlighting until OnHelpClicked stores
		// Helped as 1.
		if (!zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InTutorial && PPrefs.GetInt("Helped", 0) == 0)
		{
			HelpButton.GetComponentInChildren<Animator>().Play("Highlight");
		}
	}

	public bool IsOpen()
	{
		return open;
	}

	public void SetOpen(bool open)
	{
		this.open = open;

		if (Image && BagOpen && BagClosed)
		{
			Image.sprite = open ? BagOpen : BagClosed;
		}
	}

	public void ShowFullInfo(int index)
	{
		// Only one card is open at a time: any open card is hidden before the new one opens.
		if (activeInfo != -1)
		{
			HideFullInfo();
		}

		ShowExchangeInfo(index);
		ShowInfo(index);
	}

	public void HideFullInfo()
	{
		HideExchangeInfo(activeInfo);
		HideInfo(activeInfo);
	}

	public void ShowInfo(int index)
	{
		if (index == -1)
		{
			return;
		}

		activeInfo = index;

		if (zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled)
		{
			return;
		}

		// elapsed is the fraction the running tweens had completed, taking the minimum over them:
		// a 0.5 s tween with 0.2 s left gives 1 - 0.2/0.5 = 0.6, so the new tween runs 0.3 s; with
		// no running tween it stays 1.
		var elapsed = 1f;

		foreach (var tween in Go.tweensWithTarget(Infos[index]))
		{
			elapsed = Math.Min(1f - (tween.totalDuration - tween.totalElapsedTime) / 0.5f, elapsed);
			tween.destroy();
		}

		foreach (var tween in Go.tweensWithTarget(Infos[index].GetComponent<Image>()))
		{
			elapsed = Math.Min(1f - (tween.totalDuration - tween.totalElapsedTime) / 0.5f, elapsed);
			tween.destroy();
		}

		// At zero or less the old tweens are only destroyed, and no new tween or sound starts.
		if (elapsed > 0f)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.Play("Paper");

			Go.to(
			Infos[index],
			0.5f * elapsed,
			new GoTweenConfig()
				.setDelay(elapsed == 1f ? 0.25f : 0f)
				.setEaseType(GoEaseType.BackOut)
				.localPosition(new Vector3(-2.5f, 110f))
			);

			// Position, scale and colour run side by side with one duration; the colour tween's
			// completion fires the tutorial event.
			Go.to(
				Infos[index],
				0.5f * elapsed,
				new GoTweenConfig()
					.setDelay(elapsed == 1f ? 0.25f : 0f)
					.setEaseType(GoEaseType.ExpoOut)
					.scale(1f)
				);

			Go.to(
				Infos[index].GetComponent<Image>(),
				0.5f * elapsed,
				new GoTweenConfig()
					.setDelay(elapsed == 1f ? 0.25f : 0f)
					.colorProp("color", Color.white)
					.onComplete((onComplete1) => {
						zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.TreasureInfoOpen);
					})
				);
		}
	}

	public void HideInfo(int index)
	{
		if (index == -1)
		{
			return;
		}

		// activeInfo is cleared only when the tracked card is hidden, so hiding another index
		// keeps it.
		if (activeInfo == index)
		{
			activeInfo = -1;
		}

		if (zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled)
		{
			return;
		}

		var elapsed = 1f;
		foreach (var tween in Go.tweensWithTarget(Infos[index]))
		{
			elapsed = Math.Min(1f - (tween.totalDuration - tween.totalElapsedTime) / 0.5f, elapsed);
			tween.destroy();
		}

		foreach (var tween in Go.tweensWithTarget(Infos[index].GetComponent<Image>()))
		{
			elapsed = Math.Min(1f - (tween.totalDuration - tween.totalElapsedTime) / 0.5f, elapsed);
			tween.destroy();
		}

		if (elapsed > 0f)
		{
			// Hiding mirrors ShowInfo, moving the card to y -5, shrinking it to zero and fading it
			// out, without a delay or sound.
			Go.to(
				Infos[index],
				0.5f * elapsed,
				new GoTweenConfig()
					.setEaseType(GoEaseType.BackIn)
					.localPosition(new Vector3(-2.5f, -5f))
				);

			Go.to(
				Infos[index],
				0.5f * elapsed,
				new GoTweenConfig()
					.setEaseType(GoEaseType.ExpoIn)
					.scale(0f)
				);

			Go.to(
				Infos[index].GetComponent<Image>(),
				0.5f * elapsed,
				new GoTweenConfig()
					.colorProp("color", new Color(1f, 1f, 1f, 0f))
						.onComplete((onComplete1) => {
							zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.TreasureInfoClose);
						})
				);
		}
	}

	public void ShowExchangeInfo(int index, bool delay = true)
	{
		if (index == -1)
		{
			return;
		}

		var elapsed = 1f;
		foreach (var tween in Go.tweensWithTarget(ExchangeInfos[index]))
		{
			elapsed = Math.Min(1f - (tween.totalDuration - tween.totalElapsedTime) / 0.5f, elapsed);
			tween.destroy();
		}

		if (elapsed > 0f)
		{
			Go.to(
				ExchangeInfos[index],
				0.5f * elapsed,
				new GoTweenConfig()
					.setDelay(elapsed == 1f && delay ? 0.25f : 0f)
					.floatProp("alpha", 1f)
			);
		}
	}

	public void HideExchangeInfo(int index)
	{
		if (index == -1)
		{
			return;
		}

		var elapsed = 1f;
		foreach (var tween in Go.tweensWithTarget(ExchangeInfos[index]))
		{
			elapsed = Math.Min(1f - (tween.totalDuration - tween.totalElapsedTime) / 0.5f, elapsed);
			tween.destroy();
		}

		if (elapsed > 0f)
		{
			Go.to(
				ExchangeInfos[index],
				0.5f * elapsed,
				new GoTweenConfig()
					.floatProp("alpha", 0f)
			);
		}
	}

	public void OnHelpClicked()
	{
		// Storing Helped stops the highlight on later UpdateContent calls.
		PPrefs.SetInt("Helped", 1);
		HelpButton.GetComponentInChildren<Animator>().Play("Idle");

		zfMonoBehaviourSingleton<HelpScreenGO>.Instance.Enter();
	}
}
