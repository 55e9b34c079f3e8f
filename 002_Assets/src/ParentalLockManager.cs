using System;
using UnityEngine.UI;

/// <summary>
/// The lock before the screens meant for adults: it asks a multiplication, and only the right
/// product opens the screen.
/// </summary>
public class ParentalLockManager : zfMonoBehaviourSingleton<ParentalLockManager>
{
    public Text Question;
    public InputField Answer;

    private Action onUnlocked;
    private int product;

    public void Init(Action onUnlocked)
    {
        this.onUnlocked = onUnlocked;
        int a = UnityEngine.Random.Range(11, 20);
        int b = UnityEngine.Random.Range(3, 10);
        product = a * b;
        Question.text = a + " x " + b;
        Answer.text = string.Empty;
        GetComponent<zfUGUITweener>().StartTransition("Enter");
    }

    /// <summary>
    /// The lock's confirm button.
    /// </summary>
    public void Confirm()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        if (Answer.text.Trim() == product.ToString())
        {
            onUnlocked();
        }
    }
}
