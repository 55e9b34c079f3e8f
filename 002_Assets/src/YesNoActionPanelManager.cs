/*
 * Shared yes/no confirmation panel. Init stores the text and wraps the yes and no callbacks into
 * Action1 and Action2. The buttons run these through DoAction1 and DoAction2 once the Exit tween
 * ends. An exclusive Init blocks later Init calls, which are only logged. The block lasts until a
 * button press, Hide or hiding via ToggleVisibility clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class YesNoActionPanelManager : zfMonoBehaviourSingleton<YesNoActionPanelManager>
{
    public Text ContentText;
    Action Action1;
    Action Action2;
    /// <summary>
    /// While true, Init logs the rejected content instead of showing it.
    /// </summary>
    bool currentlyInExclusiveMode = false;
    [SerializeField]
    Button HideYesNoButton;
    bool shown = false;
    public bool Active = false;

    public void Init(string content, Action yes, Action no, bool exclusive = false, bool disableyes = false, bool disableno = false, bool hideyesno = false)
    {
        if (!currentlyInExclusiveMode)
        {

            currentlyInExclusiveMode = exclusive;
            ContentText.text = content;
            // disableyes makes the yes button run the no callback, and disableno does the reverse.
            // With both set, each button runs the other's callback.
            Action1 = () =>
            {
                Active = false;
                currentlyInExclusiveMode = false;
                if (disableyes)
                {
                    no.Invoke();
                }
                else
                {
                    yes.Invoke();
                }
            };
            Action2 = () =>
            {
                Active = false;
                currentlyInExclusiveMode = false;
                if (disableno)
                {
                    yes.Invoke();
                }
                else
                {

                    no.Invoke();
                }
            };
            GetComponent<zfUGUITweener>().StartTransition("Enter");
            if (HideYesNoButton != null)
            {
                // The hide button is shown only when hideyesno is true.
                HideYesNoButton.gameObject.SetActive(hideyesno);
            }
            shown = true;
            // Lets the panel catch clicks while shown.
            GetComponent<Image>().raycastTarget = true;
            Active = true;
        }
        else
        {
            _GarvoVoLibs.Db.Log("Use of YesNoPanel, but panel taken exclusively with this content: " + ContentText.text + Environment.NewLine + " Not shown content: " + content);
        }
    }
    

    public void DoAction1()
    {
        // Action1 runs only after the Exit tween completes, but the exclusive flag is cleared
        // immediately.
        GetComponent<zfUGUITweener>().StartTransition("Exit", () =>
        {
            Action1.Invoke();
        });
        currentlyInExclusiveMode = false;
    }
    public void DoAction2()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit", () =>
        {
            Action2.Invoke();
        });
        currentlyInExclusiveMode = false;
    }

    /// <summary>
    /// Hides without running either callback; Action1 and Action2 remain stored.
    /// </summary>
    public void Hide()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        currentlyInExclusiveMode = false;
        Active = false;
    }

    /// <summary>
    /// Uses a separate Hide transition and toggles click blocking. Hiding also ends exclusive mode
    /// but leaves Active unchanged.
    /// </summary>
    public void ToggleVisibility()
    {
        if(!shown)
        {
            shown = true;
            GetComponent<Image>().raycastTarget = true;
            GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            shown = false;
            GetComponent<Image>().raycastTarget = false;
            currentlyInExclusiveMode = false;
            GetComponent<zfUGUITweener>().StartTransition("Hide");
        }
    }

    /// <summary>
    /// True after any Init that was not blocked; Hide does not clear it.
    /// </summary>
    public bool HasAction1()
    {
        return (Action1 != null);
    }
}
