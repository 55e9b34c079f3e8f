using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game chat of an online game. Lines go into Content, made from the element of the
/// sender's seat; a line that arrives while the chat is closed shows the new-message indicator.
/// After a message is sent, cooldown counts down to 0, so the key that sent it triggers nothing
/// else.
/// </summary>
public class GameChatManager : zfMonoBehaviourSingleton<GameChatManager>
{
    public InputField InputField;
    public InputField wideScreenInputField;
    public Transform wideScreenContent;
    public ScrollRect wideScreenChatScrollRect;
    public GameObject unavailableLabel;

    public Transform Content;
    public GameChatElement[] ChatElements;
    public GameObject NewMessageIndicator;
    public float ChatCooldown = 0.5f;

    [HideInInspector]
    public float cooldown;

    [HideInInspector]
    public bool Shown;

    private string localPlayerName;
    private Guid gameId;
    private int localPlayerIndex;

    public virtual void Start()
    {
        InputField.onEndEdit.AddListener(SendChat);
    }

    protected virtual void Update()
    {
        cooldown = Mathf.Max(0f, cooldown - Time.deltaTime);
    }

    public virtual void Setup(string localplayername, Guid gameID, int localplayerIndex, bool canchat, Guid localPlayerId)
    {
        localPlayerName = localplayername;
        gameId = gameID;
        localPlayerIndex = localplayerIndex;
        InputField.interactable = canchat;
        wideScreenInputField.interactable = canchat;
    }

    public virtual void Hide()
    {
        InputField.interactable = false;
        wideScreenInputField.interactable = false;
    }

    public virtual void Clear()
    {
        for (int i = Content.childCount - 1; i >= 0; i--)
        {
            Destroy(Content.GetChild(i).gameObject);
        }
        HideAnims();
    }

    public virtual void AddChat(string content, int playerindex, string playername, bool shownewmessage)
    {
        if (content == string.Empty)
            return;

        GameObject line = Instantiate(ChatElements[playerindex].gameObject, Content);
        line.GetComponent<GameChatElement>().Init(content, playername);
        if (shownewmessage && !Shown)
        {
            NewMessageIndicator.SetActive(true);
        }
    }

    /// <summary>
    /// Sends the message to the game's chat and shows it as the local player's line.
    /// </summary>
    public virtual void SendChat(string content)
    {
        if (content == string.Empty)
            return;

        cooldown = ChatCooldown;
        InputField.text = string.Empty;
        AddChat(content, localPlayerIndex, localPlayerName, false);
        MessageManager.GameHub.ChatInGame(new ChatInGameSignal { GameId = gameId, Message = content });
    }

    /// <summary>
    /// Hides the new-message indicator once the chat is opened.
    /// </summary>
    public void HideAnims()
    {
        NewMessageIndicator.SetActive(false);
    }
}
