using UnityEngine;

/// <summary>
/// Marks a player card that moves between the candidates and a seat; DragTriggerDir is the
/// direction a drag of it may start in.
/// </summary>
public class PlayerDragHandler : MonoBehaviour
{
    public DragTriggerDir DragTriggerDir;
}
