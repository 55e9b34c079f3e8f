/*
 * Runs the animals panel. UpdateContent rebuilds fixed slots from a Game's AnimalTiles counts,
 * spawning one tile in its own container per count, showing the count badge and, for the last
 * three slots, a bonus token. InitAnimals clears all of that back to empty. Toggle swaps between
 * this panel and the player path, and UpdateAnimalsButton sets the button's interactability from
 * the tutorial and makes it jump while the panel is hidden and a tile under Content is placeable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using garvoVo.Logic.INS.Model;

public class AnimalsManager : zfMonoBehaviourSingleton<AnimalsManager>
{
	public Transform Content;

	public Button AnimalsButton;
	public Sprite AnimalsIcon;
	public Sprite PlayerPathIcon;

	/// <summary>
	/// One text and one slot per animal tile kind; the three bonus tokens pair with slots 4 to 6.
	/// </summary>
	public Text[] ValueText = new Text[7];
	public Transform[] TilePositions = new Transform[7];
	public GameObject[] BonusTokens = new GameObject[3];

	private bool enableButtonJumping = true;

	public void InitAnimals()
	{
		// Children are gathered into a list before despawning, so the hierarchy is not changed
		// while it is being enumerated.
		var children = new List<GameObject>();

		foreach (var trans in TilePositions)
		{
			foreach (Transform child in trans)
			{
				children.Add(child.gameObject);
			}
		}

		for (var i = 0; i < children.Count; i++)
		{
			TrashMan.despawn(children[i]);
		}

		foreach (var text in ValueText)
		{
			text.text = string.Empty;
			// The badge shown or hidden is the text's parent object, not the text itself.
			text.transform.parent.gameObject.SetActive(false);
		}

		foreach (var bonus in BonusTokens)
		{
			bonus.gameObject.SetActive(false);
		}

		// Toggle only flips the current state, so calling it while the panel is active returns to
		// the player path; in desktop view it does nothing.
		if (gameObject.activeSelf)
		{
			Toggle();
		}

		AnimalsButton.GetComponent<JumpingButton>().SetJumping(false);
		enableButtonJumping = true;
	}

	public void UpdateContent(Game game)
	{
		var children = new List<GameObject>();

		foreach (var trans in TilePositions)
		{
			foreach (Transform child in trans)
			{
				children.Add(child.gameObject);
			}
		}

		for (var i = 0; i < children.Count; i++)
		{
			TrashMan.despawn(children[i]);
		}

		// AnimalTiles needs at most seven entries to match ValueText and TilePositions.
		for (var i = 0; i < game.AnimalTiles.Length; i++)
		{
			ValueText[i].text = game.AnimalTiles[i].ToString();

			if (game.AnimalTiles[i] > 0)
			{
				for (var j = 0; j < game.AnimalTiles[i]; ++j)
				{
					// Slot i uses tile prefab index i + 61, so slot 2 takes prefab 63.
					var index = i + 61;

					var t = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetTile(index));
					var tileGO = t.GetComponent<TileGO>();
					// UI size is the tile size times 22.5: a size of (2, 1) gives 45 by 22.5.
					t.GetComponent<RectTransform>().sizeDelta = tileGO.size * 22.5f;
					var dragHandler = t.GetComponentInChildren<TileDragHandler>();
					dragHandler.SetDragable(true);

					// Each tile gets its own container with padding 5, and the tile keeps a
					// reference back to it.
					var container = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetTileContainer());
					container.GetComponent<TileContainer>().padding = 5f;
					container.GetComponent<TileContainer>().Add(tileGO);
					tileGO.container = container.transform;

					container.transform.SetParent(TilePositions[i]);
					// Local transform is reset after reparenting so the container sits at the
					// slot's origin with no leftover scale or rotation.
					container.transform.localScale = Vector3.one;
					container.transform.localPosition = Vector3.zero;
					container.transform.localRotation = Quaternion.identity;

					tileGO.UpdateState(game);
				}

				ValueText[i].transform.parent.gameObject.SetActive(true);

				// Only slots 4 and up have a token at index i - 4; the Unity object check skips
				// unassigned tokens.
				if (i >= 4 && BonusTokens[i - 4])
				{
					BonusTokens[i - 4].SetActive(true);
				}
			}
			else
			{
				ValueText[i].transform.parent.gameObject.SetActive(false);

				if (i >= 4 && BonusTokens[i - 4])
				{
					BonusTokens[i - 4].SetActive(false);
				}
			}
		}

		UpdateAnimalsButton();
	}

	public void UpdateTileStates(Game game)
	{
		foreach (TileGO tile in Content.GetComponentsInChildren<TileGO>())
		{
			tile.UpdateState(game);
		}

		foreach (var transContainer in TilePositions)
		{
			var tiles = transContainer.GetComponentsInChildren<TileGO>();
			// Within a slot only the first tile computes its state from the game; the rest of the
			// stack copies it, since all come from the same prefab index.
			for (var i = 0; i < tiles.Length; i++)
			{
				if (i == 0)
				{
					tiles[i].UpdateState(game);
				}
				else
				{
					tiles[i].CopyState(tiles[0]);
				}
			}
		}
	}

	public void Toggle()
	{
		if (zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled)
		{
			return;
		}

		// The player path takes the panel's old state before the panel flips, so afterwards the
		// two show opposite states.
		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerPath.gameObject.SetActive(gameObject.activeSelf);

		gameObject.SetActive(!gameObject.activeSelf);

		// The third Image under the button is the icon: it shows the player path icon while the
		// panel is open.
		AnimalsButton.GetComponentsInChildren<Image>()[2].sprite = gameObject.activeSelf ? PlayerPathIcon : AnimalsIcon;
	}

	public void AnimalsButtonClicked()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		zfMonoBehaviourSingleton<TutorialHelper>.Instance.EventTriggered(TutorialHelper.EventType.ToggleAnimals);
		Toggle();

		// Clicking while the button jumps turns jumping off until UpdateAnimalsButton is called
		// with resetEnableButtonJumping set.
		if (AnimalsButton.GetComponent<JumpingButton>().IsJumping())
		{
			enableButtonJumping = false;
		}

		UpdateAnimalsButton();
	}

	public void UpdateAnimalsButton(bool resetEnableButtonJumping = false)
	{
		AnimalsButton.interactable = zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsToggleAnimalsAllowed();

		if (resetEnableButtonJumping)
		{
			enableButtonJumping = true;
		}

		// During the tutorial the jumping state is left unchanged; otherwise it is cleared and set
		// again only when enabled, the panel is hidden and some tile under Content is placeable.
		if (!zfMonoBehaviourSingleton<TutorialHelper>.Instance.InTutorial())
		{
			AnimalsButton.GetComponent<JumpingButton>().SetJumping(false);

			if (enableButtonJumping && !gameObject.activeSelf)
			{
				foreach (TileGO tile in Content.GetComponentsInChildren<TileGO>())
				{
					if (tile.IsPlaceable())
					{
						AnimalsButton.GetComponent<JumpingButton>().SetJumping(true);
					}
				}
			}
		}
	}
}
