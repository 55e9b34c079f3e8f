using UnityEngine;

/// <summary>
/// A seat of the new game screen. Content is the player card seated in it; the empty-seat sign
/// shows while there is none.
/// </summary>
public class PlayerDropHandler : MonoBehaviour
{
    public int SlotIndex;
    public GameObject EmptySeat;

    [HideInInspector]
    public GameObject Content;

    public void CheckContent()
    {
        if (EmptySeat != null)
        {
            EmptySeat.SetActive(Content == null);
        }
    }

    /// <summary>
    /// Seats a card. A card seated before goes back to the candidates, or, if it is a copy, away.
    /// </summary>
    public void SwitchContent(GameObject content)
    {
        if (Content != null && Content != content)
        {
            if (Content.GetComponent<PlayerDragHandler>() != null)
            {
                Content.transform.SetParent(NewGameManager.Instance.PlayerContainer);
            }
            else
            {
                Destroy(Content);
            }
        }
        Content = content;
        CheckContent();
    }

    public void Clear()
    {
        if (Content != null)
        {
            Destroy(Content);
        }
        Content = null;
        CheckContent();
    }
}
