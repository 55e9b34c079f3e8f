using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A notice that slides in over the menu; a click on it runs its action.
/// </summary>
public class NotificationsManager : zfMonoBehaviourSingleton<NotificationsManager>
{
    public Text Text;

    private Action onClick;

    public void NewNotification(string text, Action onClick)
    {
        Text.text = text;
        this.onClick = onClick;
        GetComponent<zfUGUITweener>().StartTransition("Enter");
    }

    /// <summary>
    /// The notice's button.
    /// </summary>
    public void Clicked()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        if (onClick != null)
        {
            onClick();
        }
    }
}
