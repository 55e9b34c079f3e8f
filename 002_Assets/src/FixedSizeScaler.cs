/*
 * Scales this RectTransform uniformly so a reference resolution fits inside its parent's rect. It
 * recomputes on enable, on every frame (edit mode included) and on dimension changes. Desktop view
 * uses its own reference resolution and skips the width and height stretching.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Creates similar result to disabling Screen Space Scaler and manually editing the Canvas to be WorldSpace.</summary>
[ExecuteInEditMode]
public class FixedSizeScaler : UIBehaviour {

    public Vector2 referenceResolution;
    public bool MaxWidth;
    public bool MaxHeight;
    public DesktopViewManager DesktopViewManager;
    public Vector2 desktopReferenceResolution;

    RectTransform trans;
    RectTransform transParent;

    void Init()
    {
        trans = GetComponent<RectTransform>();
        transParent = transform.parent.GetComponent<RectTransform>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Handle();
    }

    protected virtual void Update()
    {
        Handle();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        Handle();
    }

    public virtual void Handle()
    {
        // References are fetched lazily because Handle can run from OnEnable before anything else
        // has set them. The parent must have a RectTransform.
        if (trans == null || transParent == null) Init();

	    if (DesktopViewManager.DesktopViewEnabled)
	    {
		    trans.localScale = Vector3.one * Mathf.Min(transParent.rect.width / desktopReferenceResolution.x, transParent.rect.height / desktopReferenceResolution.y);
	    }
	    else
	    {
		    // Taking the smaller ratio keeps the whole reference area visible. A 1920x1080 parent
		    // with a 1280x720 reference gives min(1.5, 1.5) = 1.5; a 1000x1080 parent gives
		    // min(0.78, 1.5) = 0.78.
		    trans.localScale = Vector3.one * Mathf.Min(transParent.rect.width / referenceResolution.x, transParent.rect.height / referenceResolution.y);

		    if (MaxWidth)
		    {
			    // The parent width is divided by the scale so the rect, once scaled, spans the
			    // parent's full width. If MaxHeight is also set, the assignment below overwrites
			    // this one.
			    trans.sizeDelta = new Vector2(transParent.rect.width / trans.localScale.x, referenceResolution.y);
		    }

		    if (MaxHeight)
		    {
			    trans.sizeDelta = new Vector2(referenceResolution.x, transParent.rect.height / trans.localScale.y);
		    }
	    }
    }
}
