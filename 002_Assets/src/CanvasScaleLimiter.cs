/*
 * Keeps the canvas scaler's reference resolution and match weight in step with the canvas aspect
 * ratio, in edit mode as well as play mode. Handle runs on enable, every frame and on each resize.
 * Narrower than MinAspectRatio, it matches width against MinResolution; wider than MaxAspectRatio,
 * it matches height against MaxResolution; in between, it uses the configured reference and
 * weight.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[ExecuteInEditMode]
public class CanvasScaleLimiter : UIBehaviour
{
    public float MinAspectRatio;
    public float MaxAspectRatio;
    public float MatchWidthOrHeight = 0f;
    public Vector2 ReferenceResolution;
    public Vector2 MinResolution;
    public Vector2 MaxResolution;
    RectTransform trans;
    CanvasScaler scaler;

    void Init()
    {
        trans = GetComponent<RectTransform>();
        scaler = GetComponent<CanvasScaler>();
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

    protected virtual void Handle()
    {
        if (!enabled) return;
        // The references are fetched on first use, because Handle can already run from OnEnable.
        if (trans == null || scaler == null)
        {
            Init();
        }

        // Width divided by height, so a 1920 by 1080 rect gives about 1.78.
        var aspectRatio = trans.rect.width / trans.rect.height;

        scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        if (aspectRatio < MinAspectRatio)
        {
            scaler.referenceResolution = MinResolution;
            scaler.matchWidthOrHeight = 0f;
        }
        else if(aspectRatio > MaxAspectRatio)
        {
            scaler.referenceResolution = MaxResolution;
            scaler.matchWidthOrHeight = 1f;
        }
        else
        {
            scaler.referenceResolution = ReferenceResolution;
            scaler.matchWidthOrHeight = MatchWidthOrHeight;
        }
    }
}
