/*
 * Holds the widescreen flag that the layout scripts read, skews the main camera's projection by
 * obliqueness, and shows or hides the menu and game overlays.
 */
using UnityEngine;

public class WideScreenScaleController : zfMonoBehaviourSingleton<WideScreenScaleController>
{
	public float ScreenHeight { get; set; }
	public bool IsWideScreen;
	public Vector2 obliqueness;
	private Vector2 lastObliqueness;
	[SerializeField]
	private CanvasGroup menuOverlay;
	[SerializeField]
	private CanvasGroup gameOverlay;

	private void Start()
	{
        // Both branches set false, so the overlays start hidden for every game prefix.
        if (MessageManager.Instance.GamePrefix == "ins") {
			IsWideScreen = false;
		} else {
			IsWideScreen = false;
		}
		ShowMenuOverlay( IsWideScreen );
		ShowGameOverlay( IsWideScreen );
	}

	private void Update()
	{
        if (lastObliqueness != obliqueness) {
			// Entries [0,2] and [1,2] shift the projection sideways and vertically; written only
			// when obliqueness changed since the last frame.
			Matrix4x4 newMat = Camera.main.projectionMatrix;
			newMat[0, 2] = obliqueness.x;
			newMat[1, 2] = obliqueness.y;
			Camera.main.projectionMatrix = newMat;
		}
		lastObliqueness = obliqueness;
		
    }

	public void ShowMenuOverlay(bool show) {
		Go.to( menuOverlay, ParameterHolder._.GUIMovementDuration*.5f, new GoTweenConfig().floatProp( "alpha", show? 1 : 0 ) );
		// Input flags switch at once while alpha is targeted over half of GUIMovementDuration, so
		// a fading overlay already ignores clicks.
		menuOverlay.blocksRaycasts = show;
		menuOverlay.interactable = show;

	}

	public void ShowGameOverlay(bool show) {
		Go.to( gameOverlay, ParameterHolder._.GUIMovementDuration*.5f, new GoTweenConfig().floatProp( "alpha", show? 1 : 0 ) );
		gameOverlay.blocksRaycasts = show;
		gameOverlay.interactable = show;
	}
}
