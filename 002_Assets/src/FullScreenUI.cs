/*
 * Each frame, also in the editor, resizes and scales this rect to the screen, but only when the
 * clamped height-to-width ratio changes; widescreen mode uses a fixed 0.75 ratio and adds a
 * vertical offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullScreenUI : MonoBehaviour
{
	public bool useWideScreen = false;
	public WideScreenScaleController wideScreen;
	private float resolution;
	public float scaleValue = 2.8f;

	private void Start()
	{
		
	}

	private void Update()
	{
		// Clamped to at least 0.5625; e.g. 1920x1080 gives 0.5625 and 1024x768 gives 0.75, so rect
		// height becomes width times that.
		float maxResolution = Mathf.Max(.5625f, (float)Screen.height / (float)Screen.width);
		if (maxResolution != resolution)
		{
			Vector2 sizeDelta = GetComponent<RectTransform>().sizeDelta;

			var yScaleValue = maxResolution;
			var oldWidth = sizeDelta.x * yScaleValue;

			if (wideScreen != null && wideScreen.IsWideScreen && useWideScreen)
			{
				yScaleValue = 0.75f;
			}

			sizeDelta.y = sizeDelta.x * yScaleValue;

			GetComponent<RectTransform>().sizeDelta = sizeDelta;

			float maxWidth = Mathf.Min(1.77f, (float)Screen.width / (float)Screen.height);
			float p = maxWidth / scaleValue;

			if (wideScreen != null)
			{
				if (wideScreen.IsWideScreen && useWideScreen)
				{
					maxWidth /= 1.72f;

					var newWidth = oldWidth * p;
					var newHeight = sizeDelta.y * (maxWidth / scaleValue);
					GetComponent<RectTransform>().anchoredPosition = Vector2.up * (newWidth - newHeight) * .5f;

					wideScreen.ScreenHeight = (sizeDelta.y + 200f);

				}
				else
				{
					GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				}
			}

			// At 1920x1080 the width ratio clamps to 1.77, so the default scale is 1.77 / 2.8,
			// about 0.63.
			transform.localScale = Vector3.one * (maxWidth / scaleValue);

			resolution = maxResolution;
		}
	

	}
}
