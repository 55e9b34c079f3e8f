/*
 * Activates this object when trans's width-to-height ratio lies within the limits, where a limit
 * of zero or less is ignored; Activate set to false inverts the result.
 */
using UnityEngine;

public class AspectRatioFilter : ActivityUpdater
{
	public RectTransform trans;
	public float MinAspectRatio;
	public float MaxAspectRatio;
	public bool Activate = true;

	public override void UpdateActivity()
	{
		float aspectRatio = trans.rect.width / trans.rect.height;
		gameObject.SetActive(((MinAspectRatio <= 0 || aspectRatio >= MinAspectRatio) && (MaxAspectRatio <= 0 || aspectRatio <= MaxAspectRatio)) == Activate);
	}
}
