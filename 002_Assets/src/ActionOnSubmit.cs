/*
 * Runs an assigned callback on a UI submit event and, when OnClick is set, also on clicks of a
 * Button on the same object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActionOnSubmit : MonoBehaviour, ISubmitHandler {

    public Action Action;
    public bool OnClick = true;

    public void OnSubmit (BaseEventData eventData)
    {
        if (Action != null)
        {
            Action();
        }
    }

    public void Awake() {
        if (OnClick && GetComponent<Button>()) {
            GetComponent<Button>().onClick.AddListener( () => OnSubmit(null) );
        }
    }
}
