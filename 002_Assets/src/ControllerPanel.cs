/*
 * Each frame, disables interaction while InputTypeHelper's PointerActive is true, if that helper
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerPanel : Selectable
{
    void Update()
    {
        if (zfMonoBehaviourSingleton<InputTypeHelper>.Instance)
        {
            interactable = !zfMonoBehaviourSingleton<InputTypeHelper>.Instance.PointerActive;
        }
    }
}
