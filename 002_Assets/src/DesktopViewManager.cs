/*
 * Switches the UI between a desktop layout and a mobile layout and remembers the choice in PPrefs.
 * The flag starts from the stored value, which defaults to on for desktop platforms, and the
 * toggle is shown only there. ToggleDesktopView sets the flag and tints the toggle, and Update
 * applies the layout whenever the flag or the canvas rect changes. The desktop layout turns off
 * both aspect limiters, fixes the aspect ratio and lets the scaler expand. The mobile layout
 * undoes these steps in roughly reverse order and hands scaling back to the limiters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasScaleLimiter))]
[RequireComponent(typeof(AspectRatioFitter))]
[ExecuteInEditMode]
public class DesktopViewManager : zfMonoBehaviourSingleton<DesktopViewManager>
{
    public bool DesktopViewEnabled = false;

    /// <summary>
    /// Hold the last applied flag and rect. Both start at their defaults, so the first Update that
    /// sees a non-empty rect applies the view.
    /// </summary>
    bool prevDesktopViewEnabled;
    Rect prevRect;

    public Vector2 ReferenceResolution;

    public AspectRatioLimiter Limiter;
    public AspectRatioFitter Fitter;

    public Toggle Toggle;

    public List<zfUGUITweener> tweeners = new List<zfUGUITweener>();
    public List<GameObject> DesktopGameObjects = new List<GameObject>();
    public List<GameObject> MobileGameObjects = new List<GameObject>();
    public List<AspectRatioFitter> DesktopAspectRatioFitters = new List<AspectRatioFitter>();

    protected virtual void Awake()
    {
        base.Awake();
        // A stored 1 means desktop view. Only the flag is set here; the layout itself is applied
        // by the next Update.
        DesktopViewEnabled = PPrefs.GetInt("DesktopViewEnabled", PlatformHelper.OnDesktop() ? 1 : 0) == 1;
        Toggle.gameObject.SetActive(PlatformHelper.OnDesktop());
        Toggle.isOn = DesktopViewEnabled;
        ToggleDesktopView(DesktopViewEnabled);
    }

    protected virtual void Update()
    {
        // Saving here also stores changes made through the inspector. A resize alone rewrites the
        // same value.
        if (DesktopViewEnabled != prevDesktopViewEnabled || GetComponent<RectTransform>().rect != prevRect)
        {
            UpdateView();
            PPrefs.SetInt("DesktopViewEnabled", DesktopViewEnabled ? 1 : 0);
            prevDesktopViewEnabled = DesktopViewEnabled;
            prevRect = GetComponent<RectTransform>().rect;
        }
    }

    protected virtual void UpdateView()
    {
        if (DesktopViewEnabled)
        {
            // The scale limiter is disabled first, because its per-frame Handle would otherwise
            // overwrite the reference resolution and match mode set below.
            GetComponent<CanvasScaleLimiter>().enabled = false;
            Limiter.enabled = false;
            // Width over height of 8 to 7.
            Fitter.aspectRatio = 1.1428571428571428571428571428571f;
            GetComponent<CanvasScaler>().referenceResolution = ReferenceResolution;
            GetComponent<CanvasScaler>().screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            foreach (AspectRatioFitter fitters in DesktopAspectRatioFitters)
            {
                fitters.enabled = true;
            }

            foreach (GameObject gameObject in MobileGameObjects)
            {
                gameObject.SetActive(false);
            }

            foreach (GameObject gameObject in DesktopGameObjects)
            {
                gameObject.SetActive(true);
            }

            foreach (zfUGUITweener tweener in tweeners)
            {
                tweener.GoToTransition("DesktopView");
            }

        }
        else
        {
            foreach (zfUGUITweener tweener in tweeners)
            {
                tweener.GoToTransition("MobileView");
            }

            foreach (GameObject gameObject in DesktopGameObjects)
            {
                gameObject.SetActive(false);
            }

            foreach (GameObject gameObject in MobileGameObjects)
            {
                gameObject.SetActive(true);
            }

            // Leaving desktop view disables these fitters and zeroes their size deltas, so they
            // stop holding the fitted size.
            foreach (AspectRatioFitter fitters in DesktopAspectRatioFitters)
            {
                fitters.enabled = false;
                fitters.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            }

            Limiter.enabled = true;
            GetComponent<CanvasScaleLimiter>().enabled = true;
        }
    }

    public void ToggleDesktopView(bool value)
    {
        // When on, the toggle shows untinted. When off, all its states are dimmed to 30% grey.
        if (value)
        {
            ColorBlock Normal = new ColorBlock
            {
                normalColor = new Color(1, 1, 1, 1),
                highlightedColor = new Color(1, 1, 1, 1),
                pressedColor = new Color(1, 1, 1, 1),
                colorMultiplier = 1f,
                fadeDuration = 0.1f
            };
            Toggle.colors = Normal;
        }
        else
        {
            ColorBlock Normal = new ColorBlock
            {
                normalColor = new Color(0.3f, 0.3f, 0.3f, 1f),
                highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1f),
                pressedColor = new Color(0.3f, 0.3f, 0.3f, 1f),
                colorMultiplier = 1f,
                fadeDuration = 0.1f
            };
            Toggle.colors = Normal;
        }

        DesktopViewEnabled = value;
    }

    /// <summary>
    /// UI callback that plays the click sound before switching.
    /// </summary>
    public void ToggleClicked(bool value)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        ToggleDesktopView(value);
    }
}
