/*
 * Adds a wide-screen chat panel to the base chat manager. Each message is also copied into a
 * scrolling list using a per-player template, and the panel's input sends through SendChat. Clear
 * removes the panel's entries, Setup hides the unavailable label and Hide shows it.
 */
using garvoVo.BaseLogic;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class INSChatManager : GameChatManager
{
	public GameChatElement Player1ChatElementSmall;
	public GameChatElement Player2ChatElementSmall;
	public GameChatElement Player3ChatElementSmall;
	public GameChatElement Player4ChatElementSmall;
	public GameChatElement Player5ChatElementSmall;

	public override void Start()
	{
		base.Start();

		InputField.SubmitEvent SubmitEvent = new InputField.SubmitEvent();
		SubmitEvent.AddListener(SendChat);
		// onEndEdit fires whenever editing ends, so a send can also happen when focus is lost.
		// SendChat skips empty text.
		wideScreenInputField.onEndEdit = SubmitEvent;
    }

	public override void Hide()
	{
		base.Hide();

		unavailableLabel.SetActive(true);
	}

	public override void Setup(string localplayername, System.Guid gameID, int localplayerIndex, bool canchat, System.Guid localPlayerId)
	{
		base.Setup(localplayername, gameID, localplayerIndex, canchat, localPlayerId);

		unavailableLabel.SetActive(false);
	}

    public override void Clear()
    {
        base.Clear();

        // Children are collected into a list first and destroyed afterwards, so the transform is
        // not iterated while it is being emptied.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in wideScreenContent)
        {
            children.Add(child.gameObject);
        }
        foreach (GameObject child in children)
        {
            Destroy(child);
        }
    }

	public override void AddChat(string content, int playerindex, string playername, bool shownewmessage)
	{
		base.AddChat(content, playerindex, playername, shownewmessage);

		// Empty messages still reach the base call but get no wide-screen entry.
		if (content == string.Empty)
			return;

		GameObject chatItem = null;
		// Only player indices 0 to 4 have a template.
		switch (playerindex)
		{
			case 0:
				chatItem = Instantiate(Player1ChatElementSmall.gameObject);
				break;
			case 1:
				chatItem = Instantiate(Player2ChatElementSmall.gameObject);
				break;
			case 2:
				chatItem = Instantiate(Player3ChatElementSmall.gameObject);
				break;
			case 3:
				chatItem = Instantiate(Player4ChatElementSmall.gameObject);
				break;
			case 4:
				chatItem = Instantiate(Player5ChatElementSmall.gameObject);
				break;
		}
		
		chatItem.transform.SetParent(wideScreenContent);
	    chatItem.transform.localScale = new Vector3(1, 1, 1);
		chatItem.transform.localPosition = new Vector3(1, 1f, 1);

		chatItem.GetComponent<GameChatElement>().Init(content, playername);

		Run.After(0.1f, () =>
		{
			// A normalized position of (0, 0) scrolls to the bottom, where the newest entry sits.
			// It is set after a 0.1 s delay rather than immediately.
			wideScreenChatScrollRect.normalizedPosition = new Vector2(0, 0);
		});
	}

	public override void SendChat(string content)
	{
		base.SendChat(content);

		if (content == string.Empty)
			return;

		// The input field is cleared only after a non-empty send.
		wideScreenInputField.text = string.Empty;
	}
}
