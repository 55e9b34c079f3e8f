using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel over the screen that blocks input while something loads: a text and, optionally, a
/// button with its action, shown at once or after a delay.
/// </summary>
public class LoadingBlockerManager : zfMonoBehaviourSingleton<LoadingBlockerManager>
{
    public GameObject Blocker;
    public Text BlockText;
    public Button ActionButton;
    public Text ActionButtonText;

    private Action buttonAction;
    private Run showButton;

    protected override void Awake()
    {
        base.Awake();
        ActionButton.onClick.AddListener(() =>
        {
            if (buttonAction != null)
            {
                buttonAction();
            }
        });
    }

    /// <summary>
    /// Shows the block. With a button text the button shows too, after buttonDelay seconds, and
    /// runs onButton; animate plays the panel's "Enter" transition.
    /// </summary>
    public void ShowBlock(string text, string buttonText = null, Action onButton = null, float buttonDelay = 0f, bool animate = false)
    {
        if (showButton != null)
        {
            showButton.Abort();
        }
        Blocker.SetActive(true);
        BlockText.text = text;
        ActionButton.gameObject.SetActive(false);
        buttonAction = onButton;
        if (animate && Blocker.GetComponent<zfUGUITweener>())
        {
            Blocker.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        if (buttonText != null)
        {
            ActionButtonText.text = buttonText;
            showButton = Run.After(buttonDelay, () => ActionButton.gameObject.SetActive(true));
        }
    }

    public void HideBlock()
    {
        if (showButton != null)
        {
            showButton.Abort();
        }
        buttonAction = null;
        Blocker.SetActive(false);
    }
}
