/*
 * Clicks the assigned Button on a UI submit event when it exists and is interactable; with OnClick
 * set, a Button on this object also triggers that on click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickButtonOnSubmit : MonoBehaviour, ISubmitHandler {

    public Button Button;
    public bool OnClick = true;

    public void OnSubmit (BaseEventData eventData)
    {
        if (Button && Button.interactable)
        {
            Button.onClick.Invoke();
        }
    }

    public void Awake() {
        if (OnClick && GetComponent<Button>()) {
            GetComponent<Button>().onClick.AddListener( () => OnSubmit(null) );
        }
    }
}
