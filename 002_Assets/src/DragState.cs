/// <summary>
/// A drag: none (the default), a press that has not yet moved far enough, or a drag under way.
/// </summary>
public enum DragState
{
    Waiting,
    TriggerDist,
    Dragging
}
