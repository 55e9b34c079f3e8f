/*
 * Fires the configured event as soon as a pointer goes down on this object, without waiting for
 * release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ClickthroughOverlay : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    UnityEvent onClick;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Simulate click
        onClick.Invoke();
    }
}
