/*
 * Moves this object in y and z to follow the width-to-height ratio whenever that ratio changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleAxisHelper : MonoBehaviour
{
	private float resolution;
	public WideScreenScaleController wideScreen;
	public float baseYPosition = -305f;
	public float baseZPosition = -258f;
	public float wideScreenValue = 1.92f;

	private void Start()
	{
		
	}

	private void Update()
	{
		// This local ratio shadows the field and is not clamped, unlike maxWidth below.
		float resolution = (float)Screen.width / (float)Screen.height;
		if (resolution != this.resolution)
		{
			float maxWidth = Mathf.Min(1.77f, (float)Screen.width / (float)Screen.height);
			Vector3 currentPos = transform.localPosition;
			if (wideScreen != null && wideScreen.IsWideScreen)
			{
				currentPos.y = baseYPosition + 50f * wideScreenValue;
				currentPos.z = baseZPosition / maxWidth;
			}
			else
			{
				// At 1920x1080, maxWidth is 1.77, so y = -305 + 88.5 = -216.5 and z = -258 / 1.77,
				// about -145.8.
				currentPos.y = baseYPosition + 50f * maxWidth;
				currentPos.z = baseZPosition / maxWidth;
			}
			transform.localPosition = currentPos;

			this.resolution = resolution;
		}
	}
}
