using UnityEngine;

/// <summary>
/// Marks a player card that stays among the candidates and seats a copy of itself; DragTriggerDir
/// is the direction a drag of it may start in.
/// </summary>
public class PlayerCopyDragHandler : MonoBehaviour
{
    public DragTriggerDir DragTriggerDir;
}
