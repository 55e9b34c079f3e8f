/*
 * Clicks the assigned Button on a UI cancel event, but only while it exists and is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickButtonOnCancel : MonoBehaviour, ICancelHandler {

    public Button Button;

    public void OnCancel(BaseEventData eventData)
    {
        if (Button && Button.interactable) {
            Button.onClick.Invoke();
        }
    }
}
