/*
 * Clamps the parent rect's width-to-height ratio into MinAspectRatio to MaxAspectRatio and gives
 * the result to this object's AspectRatioFitter. The ratio is recomputed on enable, whenever the
 * rect's dimensions change and every frame, in edit mode as well as in play.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(AspectRatioFitter))]
public class AspectRatioLimiter : UIBehaviour
{
	public float MinAspectRatio;
	public float MaxAspectRatio;

	private RectTransform trans;
	private AspectRatioFitter fitter;

	private void Init()
	{
		trans = transform.parent.GetComponent<RectTransform>();
		fitter = GetComponent<AspectRatioFitter>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdateAspectRatio();
	}

	protected override void OnRectTransformDimensionsChange()
	{
		UpdateAspectRatio();
	}

	protected virtual void Update()
	{
		UpdateAspectRatio();
	}

	protected virtual void UpdateAspectRatio()
	{
		if (!enabled)
		{
			return;
		}

		// Both references are fetched lazily here because no Awake sets them and OnEnable can
		// reach this method first.
		if (trans == null || fitter == null)
		{
			Init();
		}

		float aspectRatio = trans.rect.width / trans.rect.height;
		// With limits 1.3 to 1.8, a 1000 by 500 parent (2.0) gives 1.8, while 1200 by 800 (1.5)
		// passes through unchanged.
		if (aspectRatio < MinAspectRatio)
		{
			fitter.aspectRatio = MinAspectRatio;
		}
		else if (aspectRatio > MaxAspectRatio)
		{
			fitter.aspectRatio = MaxAspectRatio;
		}
		else
		{
			fitter.aspectRatio = aspectRatio;
		}
	}
}
