using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the credits from the top to the bottom at Speed (share of the list per second).
/// </summary>
public class AutoScroll : zfMonoBehaviourSingleton<AutoScroll>
{
    public ScrollRect ScrollRect;
    public float Speed = 0.02f;

    private bool scrolling;

    public void StartScrolling()
    {
        ScrollRect.normalizedPosition = new Vector2(0f, 1f);
        scrolling = true;
    }

    private void Update()
    {
        if (scrolling)
        {
            float position = Mathf.Max(0f, ScrollRect.normalizedPosition.y - Speed * Time.deltaTime);
            ScrollRect.normalizedPosition = new Vector2(0f, position);
            scrolling = position > 0f;
        }
    }
}
