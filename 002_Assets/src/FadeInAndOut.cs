/*
 * Fades an Image's colour between two set colours over half the shared GUI movement duration. The
 * object is activated before fading in and deactivated only when the fade-out tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInAndOut : MonoBehaviour
{

    public Image Image;
    public Color FadedIn;
    public Color FadedOut;

    public void FadeIn()
	{
		gameObject.SetActive(true);

		Go.to(Image, (zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration / 2f), new GoTweenConfig().colorProp("color", FadedIn));
	}

	public void FadeOut()
	{
		Go.to(Image, (zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration / 2f), new GoTweenConfig()
			.colorProp("color", FadedOut)
			.onComplete(delegate(AbstractGoTween t1)
				{
					gameObject.SetActive(false);
				}));
	}
}
