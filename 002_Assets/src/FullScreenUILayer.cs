/*
 * Scales this layer by its local z depth and the clamped width-to-height ratio, recomputing only
 * when the screen ratio changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullScreenUILayer : MonoBehaviour
{
	public WideScreenScaleController wideScreen;
	private float resolution;
	public float wideScreenValue = 1.92f;
	public float scaleValue = 0.573f;
	private float offSet;
	private float scale;

	private void Start()
	{
		
	}

	private void Update()
	{
		float maxResolution = Mathf.Max(.5625f, (float)Screen.height / (float)Screen.width);

		
		if (maxResolution != resolution)
		{
			var currentRT = GetComponent<RectTransform>();
			float maxWidth = Mathf.Min(1.77f, (float)Screen.width / (float)Screen.height);

			if (wideScreen != null && wideScreen.IsWideScreen)
			{
				maxWidth /= wideScreenValue;
			}

			offSet = maxWidth * scaleValue * currentRT.localPosition.z;

			// Equals 1 + 2 times offSet / 979; e.g. 1920x1080 with z -100 gives offSet about
			// -101.4 and scale about 0.79, while z 0 gives 1.
			scale = (offSet * 2 + 979) / 979;

			currentRT.localScale = Vector3.one * scale;

			resolution = maxResolution;
		}
	}
}
