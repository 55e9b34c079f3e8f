using UnityEngine;

/// <summary>
/// The replay of a finished game: where it stands (turn step, action) and whether it plays on
/// by itself; the controls show while a replay runs.
/// </summary>
public class ReplayManager : zfMonoBehaviourSingleton<ReplayManager>
{
    public GameObject Controls;

    public bool Playing { get; set; }

    public int TurnStepIndex { get; set; }

    public int ActionIndex { get; set; }

    public void ToggleControls(bool show)
    {
        if (Controls != null)
        {
            Controls.SetActive(show);
        }
    }

    public void Pause()
    {
        Playing = false;
    }
}
