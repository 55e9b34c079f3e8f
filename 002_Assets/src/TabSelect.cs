/*
 * Moves UI selection with the Tab key, checked each frame. Tab goes right, or down if nothing is
 * to the right, and Shift+Tab goes left, or up. With no active selected object, it selects the
 * first registered selectable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabSelect : MonoBehaviour
{
    private EventSystem eventSystem;

    private void Start()
    {
        // The event system is cached once at Start, so a later change of the current event system
        // is not followed.
        eventSystem = EventSystem.current;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Selectable next = null;
            Selectable current = null;
            // A selected object that is inactive in the hierarchy counts as no selection, so
            // navigation restarts from the first selectable.
            if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy)
            {
                current = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
            }

            if (current != null)
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    next = current.FindSelectableOnLeft();
                    if (next == null)
                    {
                        next = current.FindSelectableOnUp();
                    }
                }
                else
                {
                    next = current.FindSelectableOnRight();
                    if (next == null)
                    {
                        next = current.FindSelectableOnDown();
                    }
                }
            }
            else if (Selectable.allSelectables.Count > 0)
            {
                next = Selectable.allSelectables[0];
            }

            if (next != null)
            {
                next.Select();
            }
        }
    }
}
