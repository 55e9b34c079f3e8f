/// <summary>
/// A singleton help overlay that fades a CanvasGroup in and out over half the GUI movement
/// duration. Init must run first so the overlay starts hidden. Enter refreshes the visible
/// sections, blocks raycasts at once and allows interaction only after the fade-in. Exit removes
/// both at once and clears the shown flag only after the fade-out. While that fade-out runs, a new
/// Enter is ignored.
/// </summary>
public class HelpScreenGO : zfMonoBehaviourSingleton<HelpScreenGO>
{
	public UnityEngine.CanvasGroup HelpScreen;
	public UnityEngine.GameObject OwnBoard;
	public UnityEngine.GameObject ForeignBoard;
	public UnityEngine.GameObject Animals;
	public UnityEngine.GameObject PlayerPath;

	private bool shown;

	public void Init()
	{
		this.shown = false;
		this.HelpScreen.interactable = false;
		this.HelpScreen.blocksRaycasts = false;
		this.HelpScreen.alpha = 0f;
	}

	public void UpdateContent()
	{
		// The own-board section is shown only when the displayed board belongs to the first player
		// in PlayerInfos.
		if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Board.PlayerId == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].PlayerId)
		{
			this.OwnBoard.SetActive(true);
			this.ForeignBoard.SetActive(false);
		}
		else
		{
			this.OwnBoard.SetActive(false);
			this.ForeignBoard.SetActive(true);
		}

		if(zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled)
		{
			this.Animals.SetActive(true);
			this.PlayerPath.SetActive(true);
		}
		else if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Animals.gameObject.activeSelf)
		{
			this.Animals.SetActive(true);
			this.PlayerPath.SetActive(false);
		}
		else
		{
			this.Animals.SetActive(false);
			this.PlayerPath.SetActive(true);
		}
	}

	public void Enter()
	{
		if (!this.shown)
		{
			this.UpdateContent();

			this.shown = true;
			this.HelpScreen.blocksRaycasts = true;
			Go.to(this.HelpScreen, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 1f).onComplete(delegate
			{
				this.HelpScreen.interactable = true;
			}));
		}
	}

	public void Exit()
	{
		if (this.shown)
		{
			this.HelpScreen.interactable = false;
			this.HelpScreen.blocksRaycasts = false;
			Go.to(this.HelpScreen, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0f).onComplete(delegate
			{
				this.shown = false;
			}));
		}
	}
}
