using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chat line: the sender's name and the message.
/// </summary>
public class GameChatElement : MonoBehaviour
{
    public Text NameText;
    public Text MessageText;

    public void Init(string content, string playername)
    {
        NameText.text = playername;
        MessageText.text = content;
    }
}
