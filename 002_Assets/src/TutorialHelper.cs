/*
 * Runs a scripted tutorial in three chapters on top of a live game. AdvanceTutorial increments the
 * shared TutorialStep on MainGameScreenManager and runs the script for the new step. A script
 * shows speech panels in screen corners, issues scripted moves for other players through
 * MessageManager, and waits on promises for the learner's commands and UI events. Incoming
 * commands and UI events are fed through OnCommand and EventTriggered, which run one-shot matchers
 * registered by the On* and Do* methods. While a wait is pending, its Deferred sits in an allow
 * list, and the Is*Allowed gates permit that action only while the list is non-empty; outside
 * tutorial mode every gate returns true. Highlight coroutines run until their transform shows up
 * in a shared stop list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Commands;
using garvoVo.Logic.INS;
using garvoVo.Logic.INS.Model;
using Promises;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Action = System.Action;

/// <summary>
/// Scene singleton whose own Image serves as the input blocker. Start must run before Init, Hide or
/// ShowTutorial, because all three use blockImage, which Start fetches.
/// </summary>
public class TutorialHelper : zfMonoBehaviourSingleton<TutorialHelper>
{
	/// <summary>
	/// UI events reported through EventTriggered and awaited by OnEventTriggered and DoButtonClick.
	/// GetButtons maps only RotateTile, FlipTile, Confirm, ToggleAnimals and Undo to buttons, so
	/// highlighting any other type shows nothing.
	/// </summary>
	public enum EventType
	{
		DropTile,
		RotateTile,
		FlipTile,
		Confirm,
		DragBerry,
		DragNut,
		DragMushroom,
		DragFeather,
		ToggleAnimals,
		ScrollCommonPath,
		Undo,
		ForeignMinimap,
		OwnMinimap,
		TreasureInfoOpen,
		TreasureInfoClose
	}

	/// <summary>
	/// Cast from MainGameScreenManager.Tutorial, so member order is the chapter index. EndOfChapter
	/// counts these names to decide whether a next chapter exists and stores completion under
	/// "Tutorial" plus this index.
	/// </summary>
	public enum Chapter
	{
		TilePlacement,
		ForestTreasures,
		Animals
	}

	/// <summary>
	/// Selects one of four speech panels. Left corners get the left-facing avatar textures and
	/// right corners the right-facing ones.
	/// </summary>
	public enum Corner
	{
		TopLeft,
		BotLeft,
		TopRight,
		BotRight
	}

	public enum Actor
	{
		Lucy,
		LadyK
	}

	/// <summary>
	/// Compared numerically with TutorialStep while Tutorial is 0. CanConfirm and IsPlaceable
	/// hard-code 5, 6 and 8, which are DragAndDrop, RotateAndFlip and SquirrelAction here, so
	/// reordering members silently shifts those checks.
	/// </summary>
	public enum C1Step
	{
		Introduction,
		GameFlow,
		PlayerPath,
		StartGame,
		FirstRound,
		DragAndDrop,
		RotateAndFlip,
		SecondRound,
		SquirrelAction,
		NextChapterTeaser,
		EndOfChapter
	}

	/// <summary>
	/// Indexes TutorialStep while Tutorial is 1. OnNewTurn advances automatically from the Demo
	/// steps and from NutIntro1, BerryIntro1, SectionDemo2 and FeatherDemo2, so the order ties each
	/// scripted move to the turn change that ends it.
	/// </summary>
	public enum C2Step
	{
		TreasuresIntro,
		NutIntro1,
		NutIntro2,
		NutDemo,
		UseNut,
		BerryIntro1,
		BerryIntro2,
		BerryDemo,
		UseBerry,
		BagRefillIntro,
		BagRefillDemo,
		MushroomIntro,
		MushroomDemo,
		UseMushroom,
		SectionDemo1,
		SectionDemo2,
		FillSection,
		FeatherIntro,
		FeatherDemo1,
		FeatherDemo2,
		UseFeather,
		ExchangeIntro,
		ExchangeTreasures,
		TreasureInfos,
		SniffSniff,
		NextChapterTeaser,
		EndOfChapter
	}

	/// <summary>
	/// Indexes TutorialStep while Tutorial is 2. Value 14 is UndoTurn, which CanConfirm tests by
	/// number, and EndOfWalk is where OnNewTurn hands the first two players to the AI.
	/// </summary>
	public enum C3Step
	{
		AnimalsIntro,
		HedgehogIntro,
		HedgehogDemo,
		BirdBerryIntro,
		BirdBerryDemo,
		BirdFeatherIntro,
		BirdFeatherDemo,
		BirdIntro,
		BirdDemo,
		FoxIntro,
		FoxDemo,
		PlaceSalamander,
		EndOfWalk,
		SwitchBoard,
		UndoTurn,
		TreasureCounters,
		MiniIiles,
		OtherButtons,
		EndOfGame,
		BallThrow,
		CrossPromo,
		EndOfChapter
	}

	/// <summary>
	/// Avatar textures that ShowTutorial picks from the actor and from which side the chosen corner
	/// is on.
	/// </summary>
	[SerializeField]
	private Texture LucyLeft;

	[SerializeField]
	private Texture LadyKLeft;

	[SerializeField]
	private Texture LucyRight;

	[SerializeField]
	private Texture LadyKRight;

	/// <summary>
	/// Each corner has a tweener with Enter and Exit transitions, plus an avatar image and a text.
	/// ShowTutorial fills one such set, while Hide and Init send all four to Exit.
	/// </summary>
	[SerializeField]
	private zfUGUITweener topLeftTween;

	[SerializeField]
	private RawImage topLeftAvatar;

	[SerializeField]
	private Text topLeftText;

	[SerializeField]
	private zfUGUITweener botLeftTween;

	[SerializeField]
	private RawImage botLeftAvatar;

	[SerializeField]
	private Text botLeftText;

	[SerializeField]
	private zfUGUITweener topRightTween;

	[SerializeField]
	private RawImage topRightAvatar;

	[SerializeField]
	private Text topRightText;

	[SerializeField]
	private zfUGUITweener botRightTween;

	[SerializeField]
	private RawImage botRightAvatar;

	[SerializeField]
	private Text botRightText;

	private bool pulse;

	/// <summary>
	/// Image on this GameObject. Its raycastTarget flag is how blocking panels and the half-second
	/// advance gap hold back pointer interaction.
	/// </summary>
	private Image blockImage;

	/// <summary>
	/// True only while a continue prompt is up. ClickAdvanceTutorial acts only when it is set and
	/// clears it first, so repeated clicks advance once.
	/// </summary>
	private bool advance;

	/// <summary>
	/// Only one held promise exists at a time. HoldPromiseForAdvance overwrites these fields,
	/// DoAdvanceTutorial resolves heldPromise when leaving step resolvePromiseAt, and
	/// ExitTutorialClicked resolves it on exit.
	/// </summary>
	private bool holdingPromise;

	private Deferred<Exception> heldPromise;

	private int resolvePromiseAt;

	[SerializeField]
	private Button chatButton;

	[SerializeField]
	private Button undoButton;

	[SerializeField]
	private Button exitButton;

	[SerializeField]
	private Button backButton;

	[SerializeField]
	private Button animalsButton;

	[SerializeField]
	private Button endTurnButton;

	[SerializeField]
	private Button tutorialSettingsButton;

	[SerializeField]
	private Button settingsButton;

	[SerializeField]
	private Button exchangeCheckButton;

	[SerializeField]
	private List<Button> rotateButtons;

	[SerializeField]
	private List<Button> flipButtons;

	[SerializeField]
	private List<Button> confirmButtons;

	[SerializeField]
	private Animator tapToContinue;

	[SerializeField]
	private Animator clickToContinue;

	[SerializeField]
	private Animator dragBerryInBagDemo;

	[SerializeField]
	private Animator dragOutBerryDemo;

	[SerializeField]
	private Animator dragOutNutDemo;

	[SerializeField]
	private Animator dragNutInMushroomDemo;

	[SerializeField]
	private CanvasGroup[] exchangeUpInfos;

	[SerializeField]
	private CanvasGroup[] exchangeDownInfos;

	[SerializeField]
	private Transform exchangeInfos;

	[SerializeField]
	private Transform[] treasureCounters;

	[SerializeField]
	private Transform[] foreignMinimaps;

	[SerializeField]
	private Transform ownMinimap;

	[SerializeField]
	private RuntimeAnimatorController ghostAnimatorController;

	[SerializeField]
	private RectTransform ghostTilePlane;

	[SerializeField]
	private RectTransform ghostAnimalPlane;

	private bool isEndTurnAllowed;

	/// <summary>
	/// Set once the learner confirms leaving. From then on HoldPromiseForAdvance resolves any new
	/// held promise at once, so awaiting code is not left hanging; Init clears the flag.
	/// </summary>
	private bool exit;

	private Action clickAction;

	/// <summary>
	/// Read by CanConfirm only at the RotateAndFlip step, which requires both to be true; Init
	/// resets them to false.
	/// </summary>
	private bool tileRotated;

	private bool tileFlipped;

	/// <summary>
	/// Ghost clones made by SpawnGhostTile. Outside the special steps, CanConfirm accepts a
	/// placement only when it matches one of them.
	/// </summary>
	private List<TileGO> ghostTiles = new List<TileGO>();

	/// <summary>
	/// Tiles registered by the DoPlace methods. Outside chapter 0, IsPlaceable lets a tile be
	/// dragged only if it matches an entry here.
	/// </summary>
	private List<TileGO> placeableTiles = new List<TileGO>();

	/// <summary>
	/// A 4x4 table indexed [from][to] by TreasureType cast to int. Each list holds pending
	/// Deferreds, and a non-empty list means that exchange is allowed.
	/// </summary>
	private List<Deferred>[][] allowTreasureExchange;

	/// <summary>
	/// Four lists indexed by TreasureType cast to int. Using a treasure type is allowed while its
	/// list holds at least one Deferred.
	/// </summary>
	private List<Deferred>[] allowTreasureUsage;

	/// <summary>
	/// Each allow list permits its action in tutorial mode only while at least one Deferred is
	/// stored. The Do* or Allow* method that adds a Deferred also removes it once the wait ends or
	/// the Deferred is resolved.
	/// </summary>
	private List<Deferred> allowConfirm;

	private List<Deferred> allowToggleAnimals;

	private List<Deferred> allowUndo;

	private List<Deferred> allowEndTurn;

	private List<Deferred> allowSwitchBoard;

	/// <summary>
	/// When true, a panel that would show the continue prompt advances by itself as soon as its
	/// reading time has passed.
	/// </summary>
	public bool tapToContinueAutomatically;

	/// <summary>
	/// Stop requests read by the Pulse, Jump and SwitchExchangeInfo coroutines. A coroutine removes
	/// the request it acts on, so a request for a transform with no running highlight stays in the
	/// list and ends the next highlight of that transform on its first check.
	/// </summary>
	private List<Transform> stopHighlightForTransform = new List<Transform>();

	/// <summary>
	/// Divides the per-word part and the trailing part of ShowTutorial's reading time. A value of 2
	/// halves both parts; values near zero stretch them without bound.
	/// </summary>
	public float readSpeed = 1f;

	/// <summary>
	/// One-shot command matchers. Each returns true once it has consumed a command, and OnCommand
	/// then removes it.
	/// </summary>
	private List<Func<ICommand, bool>> onCommandActions = new List<Func<ICommand, bool>>();

	/// <summary>
	/// One-shot UI-event matchers, removed by EventTriggered once they return true.
	/// </summary>
	private List<Func<EventType, bool>> onEventActions = new List<Func<EventType, bool>>();

	/// <summary>
	/// Transforms with a running highlight coroutine. StopPulse and Init copy them into the stop
	/// list so the coroutines wind down.
	/// </summary>
	private List<Transform> highlightedGameObjects = new List<Transform>();

	public TutorialHelper()
	{
	}

	/// <summary>
	/// Tutorial = -1 marks that no chapter is running, and AdvanceTutorial's chapter switch matches
	/// no case for it.
	/// </summary>
	private void Start()
	{
		blockImage = GetComponent<Image>();
		blockImage.raycastTarget = false;
		advance = false;
		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial = -1;
	}

	/// <summary>
	/// Resets all tutorial state before a run. Panels snap to Exit through GoToTransition instead
	/// of animating, prompts are cleared, ghosts are despawned, matchers are dropped and allow
	/// lists are rebuilt. Deferreds from a previous run are not in the new lists, so their later
	/// removal callbacks change nothing.
	/// </summary>
	public void Init()
	{
		chatButton.gameObject.SetActive(!InTutorial());
		exitButton.gameObject.SetActive(InTutorial());
		tutorialSettingsButton.gameObject.SetActive(InTutorial());
		exit = false;
		topLeftTween.CancelTransition();
		botLeftTween.CancelTransition();
		topRightTween.CancelTransition();
		botRightTween.CancelTransition();
		topLeftTween.GoToTransition("Exit");
		botLeftTween.GoToTransition("Exit");
		topRightTween.GoToTransition("Exit");
		botRightTween.GoToTransition("Exit");
		advance = false;
		blockImage.raycastTarget = false;
		tileRotated = false;
		tileFlipped = false;
		SetCallToAction(string.Empty);
		tapToContinue.gameObject.SetActive(false);
		clickToContinue.gameObject.SetActive(false);
		placeableTiles = new List<TileGO>();
		ghostTiles = new List<TileGO>();
		// The children are collected into a list first, so despawn calls do not run while the
		// planes' children are being enumerated.
		List<GameObject> ghosts = new List<GameObject>();
		foreach (Transform item in ghostTilePlane)
		{
			ghosts.Add(item.gameObject);
		}
		foreach (Transform item in ghostAnimalPlane)
		{
			ghosts.Add(item.gameObject);
		}
		for (int i = 0; i < ghosts.Count; i++)
		{
			TrashMan.despawn(ghosts[i]);
		}
		// Clearing drops pending matchers without resolving them, so promises from a previous run
		// stay pending.
		onCommandActions.Clear();
		onEventActions.Clear();
		// Enumerable.Range builds a separate list for every slot. Sharing one list would let a
		// grant for one treasure type permit the others too.
		allowTreasureUsage = (from i in Enumerable.Range(0, 4)
			select new List<Deferred>()).ToArray();
		allowTreasureExchange = (from i in Enumerable.Range(0, 4)
			select (from j in Enumerable.Range(0, 4)
				select new List<Deferred>()).ToArray()).ToArray();
		allowConfirm = new List<Deferred>();
		allowToggleAnimals = new List<Deferred>();
		allowUndo = new List<Deferred>();
		allowEndTurn = new List<Deferred>();
		allowSwitchBoard = new List<Deferred>();
		dragBerryInBagDemo.gameObject.SetActive(false);
		dragOutBerryDemo.gameObject.SetActive(false);
		dragOutNutDemo.gameObject.SetActive(false);
		dragNutInMushroomDemo.gameObject.SetActive(false);
		// Running highlight coroutines see these stop requests on their next check and wind down;
		// the tracking list itself is emptied at once.
		stopHighlightForTransform.AddRange(highlightedGameObjects);
		highlightedGameObjects.Clear();
		// Restores full alpha to exchange hints that SwitchExchangeInfo may have left hidden.
		foreach (CanvasGroup canvasGroup in exchangeUpInfos)
		{
			canvasGroup.alpha = 1f;
		}
		foreach (CanvasGroup canvasGroup in exchangeDownInfos)
		{
			canvasGroup.alpha = 1f;
		}
	}

	/// <summary>
	/// Animates all four panels out and clears both the continue flag and the input block. It
	/// leaves the call-to-action text and any continue prompt untouched.
	/// </summary>
	public void Hide()
	{
		topLeftTween.StartTransition("Exit", null);
		botLeftTween.StartTransition("Exit", null);
		topRightTween.StartTransition("Exit", null);
		botRightTween.StartTransition("Exit", null);
		advance = false;
		blockImage.raycastTarget = false;
	}

	/// <summary>
	/// Records completion, then asks whether to continue. With Tutorial 1, the test 1 + 1 &lt; 3
	/// passes, so the learner is offered chapter 2. With Tutorial 2, the test fails, and the
	/// learner is instead asked whether to keep playing this same game outside tutorial mode.
	/// </summary>
	public void EndOfChapter()
	{
		PlayerPrefs.SetInt("Tutorial" + zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial, 1);
		if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial + 1 < Enum.GetNames(typeof(Chapter)).Length)
		{
			zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("ContinueTutorial"), delegate
			{
				zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", delegate
				{
					// The next index is read before Tutorial is reset to -1. Swapping these two
					// lines would always start chapter 0, because -1 + 1 = 0.
					zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayStartTutorial(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial + 1);
					zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial = -1;
				});
			}, delegate
			{
				zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", delegate
				{
					zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.End_Reason = "objective_completed";
					zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();
					zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial = -1;
				});
			});
			return;
		}
		// Yes keeps the current game. Tutorial mode is switched off, tile states and undo are
		// refreshed, and chat and undo come back while the tutorial-only buttons are hidden.
		zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("ContinuePlaying"), delegate
		{
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InTutorial = false;
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial = -1;
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateTileStates(null);
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateUndoButton(undoAllowed: true);
			chatButton.gameObject.SetActive(value: true);
			undoButton.gameObject.SetActive(value: true);
			backButton.gameObject.SetActive(value: false);
			exitButton.gameObject.SetActive(value: false);
			tutorialSettingsButton.gameObject.SetActive(value: false);
			blockImage.raycastTarget = false;
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.CallToAction.UpdateText(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		}, delegate
		{
			zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", delegate
			{
				zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.End_Reason = "objective_completed";
				zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();
				zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial = -1;
			});
		});
	}

	/// <summary>
	/// On confirmation, sets exit and resolves any held promise so code awaiting it can finish
	/// before returning to the main menu. The No branch does nothing.
	/// </summary>
	public void ExitTutorialClicked()
	{
		zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("EndTutorialText"), delegate
		{
			Hide();
			_GarvoVoLibs.Db.LogWarning("Exit Tutorial");
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial = -1;
			exit = true;
			if (holdingPromise)
			{
				heldPromise.Resolve();
			}
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();
		}, delegate
		{
		});
	}

	public void BackInTutorialClicked()
	{
	}

	/// <summary>
	/// Shows one speech panel and returns a promise that resolves after an estimated reading time,
	/// whether or not anyone clicks. With advance set, the continue prompt appears at that same
	/// moment. Without it, the block state applies at once and any earlier continue flag is
	/// cleared. That is why steps chain a non-advancing panel into an advancing one: the learner
	/// can continue only after the last text.
	/// </summary>
	public Promise ShowTutorial(Corner position, string textId, Actor actor, bool advance, bool block)
	{
		Deferred def = new Deferred();
		Texture texture = null;
		// An actor not listed here leaves texture null.
		switch (actor)
		{
		case Actor.Lucy:
			texture = ((position == Corner.TopLeft || position == Corner.BotLeft) ? LucyLeft : LucyRight);
			break;
		case Actor.LadyK:
			texture = ((position == Corner.TopLeft || position == Corner.BotLeft) ? LadyKLeft : LadyKRight);
			break;
		}
		// The corner's text, avatar and Enter transition change only after half the GUI movement
		// duration, so until then the corner still shows its previous content.
		Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f, delegate
		{
			MonoBehaviourSingleton<SoundManager>.Instance.Play("Paper");
			switch (position)
			{
			case Corner.TopLeft:
				topLeftText.text = I2.Loc.ScriptLocalization.Get(textId);
				topLeftAvatar.texture = texture;
				topLeftTween.StartTransition("Enter", null);
				break;
			case Corner.BotLeft:
				botLeftText.text = I2.Loc.ScriptLocalization.Get(textId);
				botLeftAvatar.texture = texture;
				botLeftTween.StartTransition("Enter", null);
				break;
			case Corner.TopRight:
				topRightText.text = I2.Loc.ScriptLocalization.Get(textId);
				topRightAvatar.texture = texture;
				topRightTween.StartTransition("Enter", null);
				break;
			case Corner.BotRight:
				botRightText.text = I2.Loc.ScriptLocalization.Get(textId);
				botRightAvatar.texture = texture;
				botRightTween.StartTransition("Enter", null);
				break;
			}
		});
		// The word count drives the timing. Split() with no arguments splits on whitespace, and a
		// null lookup falls back to 4 words.
		string text = I2.Loc.ScriptLocalization.Get(textId);
		int wordCount = 4;
		if (text != null)
		{
			wordCount = text.Split().Length;
		}
		// With GUIMovementDuration 0.5, 12 words and readSpeed 1: 0.5 * (12 * 0.25 + 1) + 0.25 =
		// 2.25 seconds. With readSpeed 2: 0.5 * (1.5 + 1) + 0.125 = 1.375 seconds.
		float readingTime = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * ((float)wordCount * 0.25f / readSpeed + 1f) + 0.25f / readSpeed;
		// The parameter advance shadows the field, so the field is written as this.advance below.
		if (advance)
		{
			Run.After(readingTime, delegate
			{
				this.advance = true;
				// For advancing panels, input blocking changes only when the prompt appears; until
				// then the previous block state stays.
				blockImage.raycastTarget = block;
				if (PlatformHelper.OnDesktop())
				{
					SetCallToAction("continue_click");
					clickToContinue.gameObject.SetActive(value: true);
				}
				else
				{
					SetCallToAction("continue_tap");
					tapToContinue.gameObject.SetActive(value: true);
				}
				// Auto mode skips the click but still goes through DoAdvanceTutorial, which
				// removes the prompt that was just shown.
				if (tapToContinueAutomatically)
				{
					DoAdvanceTutorial();
				}
			});
		}
		else
		{
			blockImage.raycastTarget = block;
			this.advance = false;
		}
		Run.After(readingTime, delegate
		{
			def.Resolve();
		});
		return def.Promise();
	}

	public void ActivateAdvance()
	{
		advance = true;
	}

	/// <summary>
	/// Parks the caller's Deferred until DoAdvanceTutorial runs while TutorialStep equals
	/// releaseStep, which happens when that step is left. A later call replaces the held Deferred
	/// without resolving it.
	/// </summary>
	public void HoldPromiseForAdvance(Deferred<Exception> def, int releaseStep)
	{
		holdingPromise = true;
		heldPromise = def;
		resolvePromiseAt = releaseStep;
		// After an exit, nothing will advance the tutorial any more, so the promise is released
		// immediately.
		if (exit)
		{
			def.Resolve();
		}
	}

	/// <summary>
	/// Handles the continue click and ignores it unless a prompt is active. Panels hide at once and
	/// the next step runs after 0.5 seconds; clicks in that gap find advance false and do nothing.
	/// </summary>
	public void ClickAdvanceTutorial()
	{
		if (advance)
		{
			advance = false;
			Hide();
			// Set after Hide, which clears it, so input stays blocked during the half-second wait.
			// The next step's panels then decide the block state again.
			blockImage.raycastTarget = true;
			if (tapToContinue.gameObject.activeSelf)
			{
				SetCallToAction(string.Empty);
				tapToContinue.gameObject.SetActive(value: false);
			}
			if (clickToContinue.gameObject.activeSelf)
			{
				SetCallToAction(string.Empty);
				clickToContinue.gameObject.SetActive(value: false);
			}
			Run.After(0.5f, delegate
			{
				DoAdvanceTutorial();
			});
		}
	}

	/// <summary>
	/// Empty text clears the call-to-action. Any other text is prefixed, so "drag_tile" is passed
	/// to SetText as "tutorial_drag_tile".
	/// </summary>
	public void SetCallToAction(string text)
	{
		if (text == string.Empty)
		{
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.CallToAction.SetText(string.Empty);
		}
		else
		{
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.CallToAction.SetText("tutorial_" + text);
		}
	}

	/// <summary>
	/// Requests a stop for every running highlight of any kind, whether pulse, jump or exchange
	/// hint. Each coroutine removes its own request when it ends.
	/// </summary>
	public void StopPulse()
	{
		stopHighlightForTransform.AddRange(highlightedGameObjects);
	}

	/// <summary>
	/// Previous listeners are always dropped. With activate false, the button is also made
	/// non-interactable and gets no listener.
	/// </summary>
	public void SetupBackButton(bool activate, UnityAction action)
	{
		backButton.interactable = activate;
		backButton.onClick.RemoveAllListeners();
		if (activate)
		{
			backButton.onClick.AddListener(action);
		}
	}

	public void StopHighlight(Transform[] ts)
	{
		foreach (Transform item in ts)
		{
			stopHighlightForTransform.Add(item);
		}
	}

	public void StopHighlight(Transform t)
	{
		stopHighlightForTransform.Add(t);
	}

	/// <summary>
	/// Starts one Pulse coroutine per transform. Highlighting the same transform twice runs two
	/// coroutines, and each needs its own stop request.
	/// </summary>
	public void Highlight(Transform[] ts, float scale = 1.5f)
	{
		foreach (Transform t in ts)
		{
			StartCoroutine(Pulse(t, scale));
		}
	}

	public void Highlight(Transform t, float scale = 1.5f)
	{
		StartCoroutine(Pulse(t, scale));
	}

	/// <summary>
	/// Scales the transform between 1 and targetScale. The timer moves 1.5 per second, so each
	/// half-cycle takes about 0.67 seconds. Once stopped, the transform shrinks back at 1 per
	/// second from the current timer, for example from 0.6 over 0.6 seconds, and is then untracked.
	/// </summary>
	private IEnumerator Pulse(Transform button, float targetScale)
	{
		highlightedGameObjects.Add(button);
		float timer = 0f;
		int direction = 1;
		float speed = 1.5f;
		pulse = true;
		while (pulse)
		{
			// A destroyed transform compares equal to null in Unity, so the loop ends without
			// touching it.
			if (button == null)
			{
				break;
			}
			if (stopHighlightForTransform.Contains(button))
			{
				// RemoveAll consumes every pending request for this transform. When two pulses run
				// on one transform, the first to check ends and the other keeps going until
				// another request arrives.
				stopHighlightForTransform.RemoveAll(delegate(Transform match)
				{
					return match == button;
				});
				break;
			}
			timer += Time.deltaTime * (float)direction * speed;
			button.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
			// Vector3.Lerp clamps the timer, so an overshoot past 0 or 1 simply holds the end
			// scale for one frame before the direction flips.
			if ((timer <= 0f && direction == -1) || (timer >= 1f && direction == 1))
			{
				direction *= -1;
			}
			yield return 0;
		}
		// Shrinks until the timer passes zero. Lerp clamps a negative timer, so the final scale is
		// exactly one.
		while (timer > 0f)
		{
			if (button == null)
			{
				break;
			}
			timer -= Time.deltaTime;
			button.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
			yield return 0;
		}
		highlightedGameObjects.Remove(button);
	}

	/// <summary>
	/// Bounces a child transform every 1.2 seconds until stopped. Each cycle snaps it to local
	/// zero, tweens it for 0.2 seconds with a sine ease to height, then runs a 0.6-second bounce
	/// tween toward (0, -height). The stop check runs once per cycle, so stopping can take up to
	/// 1.2 seconds and leaves the position wherever the last tweens put it.
	/// </summary>
	private IEnumerator Jump(Transform trans, float height)
	{
		highlightedGameObjects.Add(trans);
		while (true)
		{
			if (stopHighlightForTransform.Contains(trans))
			{
				stopHighlightForTransform.RemoveAll(delegate(Transform match)
				{
					return match == trans;
				});
				break;
			}
			trans.localPosition = Vector3.zero;
			Go.to(trans, 0.2f, new GoTweenConfig().setEaseType(GoEaseType.SineOut).localPosition(new Vector3(0f, height), useLocalSpace: true).onComplete(delegate
			{
				Go.to(trans, 0.6f, new GoTweenConfig().setEaseType(GoEaseType.BounceOut).localPosition(new Vector3(0f, 0f - height), useLocalSpace: true));
			}));
			yield return new WaitForSeconds(1.2f);
		}
		highlightedGameObjects.Remove(trans);
	}

	/// <summary>
	/// Alternates the up and down exchange hints every 3 seconds. Each cycle shows one group and
	/// opens the bag's four exchange infos, then closes those infos 2.5 seconds later. On stop,
	/// both groups return to full alpha.
	/// </summary>
	private IEnumerator SwitchExchangeInfo()
	{
		highlightedGameObjects.Add(exchangeInfos);
		bool nextDirectionUp = true;
		while (true)
		{
			if (stopHighlightForTransform.Contains(exchangeInfos))
			{
				stopHighlightForTransform.Remove(exchangeInfos);
				break;
			}
			if (nextDirectionUp)
			{
				HideExchangeDownInfos();
				ShowExchangeUpInfos();
			}
			else
			{
				HideExchangeUpInfos();
				ShowExchangeDownInfos();
			}
			ShowAllExchangeInfos();
			// This delayed hide is not cancelled when the loop stops, so one hide can still fire
			// after the coroutine has ended.
			Run.After(2.5f, delegate
			{
				HideAllExchangeInfos();
			});
			nextDirectionUp = !nextDirectionUp;
			yield return new WaitForSeconds(3f);
		}
		ShowExchangeUpInfos();
		ShowExchangeDownInfos();
		highlightedGameObjects.Remove(exchangeInfos);
	}

	public void ShowExchangeUpInfos()
	{
		foreach (CanvasGroup canvasGroup in exchangeUpInfos)
		{
			canvasGroup.alpha = 1f;
		}
	}

	public void HideExchangeUpInfos()
	{
		foreach (CanvasGroup canvasGroup in exchangeUpInfos)
		{
			canvasGroup.alpha = 0f;
		}
	}

	public void ShowExchangeDownInfos()
	{
		foreach (CanvasGroup canvasGroup in exchangeDownInfos)
		{
			canvasGroup.alpha = 1f;
		}
	}

	public void HideExchangeDownInfos()
	{
		foreach (CanvasGroup canvasGroup in exchangeDownInfos)
		{
			canvasGroup.alpha = 0f;
		}
	}

	public void ShowAllExchangeInfos()
	{
		for (int i = 0; i < 4; i++)
		{
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.ShowExchangeInfo(i, false);
		}
	}

	public void HideAllExchangeInfos()
	{
		for (int i = 0; i < 4; i++)
		{
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.HideExchangeInfo(i);
		}
	}

	/// <summary>
	/// Starts the alternating hint loop and returns a Deferred. Resolving it queues the stop
	/// request, which ends the loop at its next 3-second check.
	/// </summary>
	public Deferred HighlightAllExchanges()
	{
		Deferred deferred = new Deferred();
		StartCoroutine(SwitchExchangeInfo());
		deferred.Promise().Done(delegate
		{
			stopHighlightForTransform.Add(exchangeInfos);
		});
		return deferred;
	}

	/// <summary>
	/// Every gate below returns its permissive answer when this flag is false.
	/// </summary>
	public bool InTutorial()
	{
		return zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InTutorial;
	}

	/// <summary>
	/// Decides whether tile may be confirmed at coordinate. Chapter 0 allows confirmation only at
	/// RotateAndFlip, once both flags are set, and at SquirrelAction; chapter 2 allows any
	/// placement at UndoTurn. Otherwise a ghost with the same TileIndex must cover the same cells
	/// and holes as the tile at coordinate, because two equal bitboards XOR to a bit count of zero.
	/// Squirrels must also share the ghost's container parent, animals may come from any container,
	/// and other tiles need the same container.
	/// </summary>
	public bool CanConfirm(TileGO tile, Coordinate coordinate)
	{
		if (InTutorial())
		{
			if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == 0)
			{
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 6)
				{
					return tileRotated && tileFlipped;
				}
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 8)
				{
					return true;
				}
				return false;
			}
			if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == 2 && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 14)
			{
				return true;
			}
			Game data = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data;
			if (tile == null)
			{
				return false;
			}
			if (coordinate == null)
			{
				return false;
			}
			// With no ghosts registered, for example while DoPlaceTile waits with a null
			// coordinate, this loop finds nothing, so confirming stays forbidden unless
			// AllowConfirm has granted it.
			foreach (TileGO ghostTile in ghostTiles)
			{
				if (ghostTile.TileIndex != tile.TileIndex)
				{
					continue;
				}
				if (tile.IsSquirrel())
				{
					if (ghostTile.container.parent == tile.container.parent && BB9x8.bitcount(data.GetAllPieces()[ghostTile.TileIndex].getBB(ghostTile.Orientation, ghostTile.Flipped, ghostTile.Position) ^ data.GetAllPieces()[tile.TileIndex].currentBB(coordinate)) == 0 && BB9x8.bitcount(data.GetAllPieces()[ghostTile.TileIndex].getHoleBB(ghostTile.Orientation, ghostTile.Flipped, ghostTile.Position) ^ data.GetAllPieces()[tile.TileIndex].currentHoleBB(coordinate)) == 0)
					{
						return true;
					}
				}
				else if (tile.IsAnimal() ? (BB9x8.bitcount(data.GetAllPieces()[ghostTile.TileIndex].getBB(ghostTile.Orientation, ghostTile.Flipped, ghostTile.Position) ^ data.GetAllPieces()[tile.TileIndex].currentBB(coordinate)) == 0 && BB9x8.bitcount(data.GetAllPieces()[ghostTile.TileIndex].getHoleBB(ghostTile.Orientation, ghostTile.Flipped, ghostTile.Position) ^ data.GetAllPieces()[tile.TileIndex].currentHoleBB(coordinate)) == 0) : (ghostTile.container == tile.container && BB9x8.bitcount(data.GetAllPieces()[ghostTile.TileIndex].getBB(ghostTile.Orientation, ghostTile.Flipped, ghostTile.Position) ^ data.GetAllPieces()[tile.TileIndex].currentBB(coordinate)) == 0 && BB9x8.bitcount(data.GetAllPieces()[ghostTile.TileIndex].getHoleBB(ghostTile.Orientation, ghostTile.Flipped, ghostTile.Position) ^ data.GetAllPieces()[tile.TileIndex].currentHoleBB(coordinate)) == 0))
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Decides whether a tile may be dragged. Chapter 0 hard-codes the path slot at sibling index 4
	/// for DragAndDrop and RotateAndFlip, and the main squirrel supply for SquirrelAction. Other
	/// chapters need an entry in placeableTiles with the same TileIndex and a matching container:
	/// the container parent for squirrels, any container for animals, and the exact container
	/// otherwise.
	/// </summary>
	public bool IsPlaceable(TileGO tile)
	{
		if (InTutorial())
		{
			if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == 0)
			{
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 5 || zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 6)
				{
					return tile.container.GetSiblingIndex() == 4;
				}
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == 8)
				{
					return tile.container == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.transform;
				}
				return false;
			}
			foreach (TileGO placeableTile in placeableTiles)
			{
				if (placeableTile.TileIndex != tile.TileIndex)
				{
					continue;
				}
				if (tile.IsSquirrel())
				{
					if (placeableTile.container.parent == tile.container.parent)
					{
						return true;
					}
				}
				else
				{
					if (tile.IsAnimal())
					{
						return true;
					}
					if (placeableTile.container == tile.container)
					{
						return true;
					}
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// The type's int value indexes the four usage lists, so it must be 0 to 3 while in tutorial
	/// mode.
	/// </summary>
	public bool IsTreasureUsageAllowed(TreasureType type)
	{
		if (InTutorial())
		{
			return allowTreasureUsage[(int)type].Count > 0;
		}
		return true;
	}

	/// <summary>
	/// Passing the same type twice asks whether any exchange out of that treasure is open. After
	/// DoExchangeTreasure(Nut, Mushroom), the pair (Nut, Nut) and the pair (Nut, Mushroom) are
	/// allowed, but (Nut, Feather) and (Mushroom, Nut) are not.
	/// </summary>
	public bool IsTreasureExchangeAllowed(TreasureType fromTreasure, TreasureType toTreasure)
	{
		if (InTutorial())
		{
			if (fromTreasure == toTreasure)
			{
				return allowTreasureExchange[(int)fromTreasure].Any((List<Deferred> list) => list.Count > 0);
			}
			return allowTreasureExchange[(int)fromTreasure][(int)toTreasure].Count > 0;
		}
		return true;
	}

	/// <summary>
	/// An explicit AllowConfirm grant overrides everything. Without one, the decision falls to
	/// CanConfirm on TileControlManager's current tile and coordinate.
	/// </summary>
	public bool IsConfirmAllowed()
	{
		if (InTutorial())
		{
			if (allowConfirm.Count <= 0)
			{
				return CanConfirm(zfMonoBehaviourSingleton<TileControlManager>.Instance.CurrentTile, zfMonoBehaviourSingleton<TileControlManager>.Instance.CurrentCoordinate);
			}
			return true;
		}
		return true;
	}

	public bool IsToggleAnimalsAllowed()
	{
		if (InTutorial())
		{
			return allowToggleAnimals.Count > 0;
		}
		return true;
	}

	public bool IsUndoAllowed()
	{
		if (InTutorial())
		{
			return allowUndo.Count > 0;
		}
		return true;
	}

	public bool IsEndTurnAllowed()
	{
		if (InTutorial())
		{
			return allowEndTurn.Count > 0;
		}
		return true;
	}

	/// <summary>
	/// Idle squirrel spawning, like the new-turn display below, is suppressed for the whole
	/// tutorial.
	/// </summary>
	public bool IsIdleSquirrelSpawnAllowed()
	{
		if (InTutorial())
		{
			return false;
		}
		return true;
	}

	public bool IsSwitchingBoardsAllowed()
	{
		if (InTutorial())
		{
			return allowSwitchBoard.Count > 0;
		}
		return true;
	}

	public bool IsShowNewTurnAllowed()
	{
		if (InTutorial())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Places a pooled copy of tile on the 9-by-8 grid of ghostTilePlane. Cell size is the plane
	/// size divided by 9 and 8, and the position is the cell centre measured from the plane centre.
	/// A 900x800 plane gives 100x100 cells, so coordinate (3, 5) lands at (50 + 300, 50 + 500) -
	/// (450, 400) = (-100, 150).
	/// </summary>
	public TileGO SpawnGhostTile(TileGO tile, int orientation, bool flipped, Coordinate coordinate)
	{
		TileGO ghostTile = TrashMan.spawn(tile.gameObject).GetComponent<TileGO>();
		ghostTile.container = tile.container;
		// Animal ghosts go on their own plane but use the same cell maths, since the sizes are
		// taken from ghostTilePlane.
		ghostTile.transform.SetParent(ghostTile.IsAnimal() ? ghostAnimalPlane : ghostTilePlane);
		ghostTile.GetComponent<RectTransform>().pivot = ghostTile.pivot;
		ghostTile.transform.localScale = Vector3.one;
		Vector2 size = ghostTilePlane.rect.size;
		Vector2 vector = new Vector2(size.x / 9f, size.y / 8f);
		ghostTile.GetComponent<RectTransform>().sizeDelta = new Vector2(ghostTile.size.x * vector.x, ghostTile.size.y * vector.y);
		ghostTile.transform.localPosition = new Vector2(vector.x / 2f + (float)coordinate.X * vector.x, vector.y / 2f + (float)coordinate.Y * vector.y) - size / 2f;
		ghostTile.DoInstantOrientation(orientation, flipped, delegate
		{
		});
		// Position, orientation and flip are stored on the ghost because CanConfirm rebuilds its
		// bitboards from these values.
		ghostTile.Position = coordinate;
		ghostTile.TileImage.enabled = true;
		ghostTile.SetGhost(ghost: true);
		ghostTile.DragHandler.SetDragable(dragable: false);
		ghostTile.gameObject.AddComponent<Animator>().runtimeAnimatorController = ghostAnimatorController;
		// Registering the ghost is what lets CanConfirm accept a matching placement.
		ghostTiles.Add(ghostTile);
		isEndTurnAllowed = false;
		return ghostTile;
	}

	/// <summary>
	/// Unregisters the ghost before returning it to the pool, so CanConfirm stops matching against
	/// it.
	/// </summary>
	public void DespawnGhostTile(TileGO ghost)
	{
		ghostTiles.Remove(ghost);
		TrashMan.despawn(ghost.gameObject);
	}

	/// <summary>
	/// Offers a command to the one-shot matchers and returns it unchanged. The loop runs over a
	/// snapshot, so a matcher added during dispatch, such as one registered from a Done callback,
	/// only sees later commands. Matchers that returned true are removed afterwards, and one
	/// command can satisfy several of them.
	/// </summary>
	public ICommand OnCommand(ICommand command)
	{
		if (InTutorial())
		{
			List<Func<ICommand, bool>> handlers = new List<Func<ICommand, bool>>(onCommandActions);
			List<Func<ICommand, bool>> fired = new List<Func<ICommand, bool>>();
			foreach (Func<ICommand, bool> item in handlers)
			{
				if (item(command))
				{
					fired.Add(item);
				}
			}
			foreach (Func<ICommand, bool> handler in fired)
			{
				onCommandActions.Remove(handler);
			}
		}
		return command;
	}

	/// <summary>
	/// Resolves on the next InteractionPlayerTurnCommand or InteractionEndTurnCommand from
	/// playerId; Guid.Empty means any player. The type test is exact, so subclasses of these
	/// commands do not match.
	/// </summary>
	public Promise OnInteraction(Guid playerId = default(Guid))
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(InteractionPlayerTurnCommand))
			{
				InteractionPlayerTurnCommand interactionPlayerTurnCommand = (InteractionPlayerTurnCommand)c;
				if (playerId == Guid.Empty || interactionPlayerTurnCommand.GetPlayerId() == playerId)
				{
					def.Resolve();
					return true;
				}
				return false;
			}
			if (c.GetType() == typeof(InteractionEndTurnCommand))
			{
				InteractionEndTurnCommand interactionEndTurnCommand = (InteractionEndTurnCommand)c;
				if (playerId == Guid.Empty || interactionEndTurnCommand.GetPlayerId() == playerId)
				{
					def.Resolve();
					return true;
				}
				return false;
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Resolves on the next end-turn request from playerId, where Guid.Empty accepts any player;
	/// DoEndTurn relies on this wildcard.
	/// </summary>
	public Promise OnRequestEndTurn(Guid playerId = default(Guid))
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(RequestEndTurnCommand) && (playerId == Guid.Empty || ((RequestEndTurnCommand)c).GetPlayerId() == playerId))
			{
				def.Resolve();
				return true;
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Wildcards are Guid.Empty for either player, -1 for tileIndex or bagIndex, and null for
	/// position. Positions are compared by bitboards rather than by orientation values, so another
	/// orientation or flip that covers the same cells and holes at the command's start coordinate
	/// still matches.
	/// </summary>
	public Promise OnRequestPlaceTile(Guid playerId, int tileIndex, int bagIndex, int orientation, bool flipped, Coordinate position, Guid fromPlayer)
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(RequestPlacePieceCommand))
			{
				RequestPlacePieceCommand requestPlacePieceCommand = (RequestPlacePieceCommand)c;
				Game data = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data;
				if (playerId == Guid.Empty || requestPlacePieceCommand.GetPlayerId() == playerId)
				{
					// A tileIndex of -1 also skips the position check.
					if (tileIndex == -1 || (requestPlacePieceCommand.GetPieceId() == tileIndex && (position == null || (BB9x8.bitcount(data.GetAllPieces()[tileIndex].getBB(orientation, flipped, position) ^ data.GetAllPieces()[requestPlacePieceCommand.GetPieceId()].getBB(requestPlacePieceCommand.GetOrientation(), requestPlacePieceCommand.GetFlipped(), requestPlacePieceCommand.GetStartCoordinate())) == 0 && BB9x8.bitcount(data.GetAllPieces()[tileIndex].getHoleBB(orientation, flipped, position) ^ data.GetAllPieces()[requestPlacePieceCommand.GetPieceId()].getHoleBB(requestPlacePieceCommand.GetOrientation(), requestPlacePieceCommand.GetFlipped(), requestPlacePieceCommand.GetStartCoordinate())) == 0))))
					{
						if (bagIndex == -1 || requestPlacePieceCommand.GetBagIndex() == bagIndex)
						{
							if (fromPlayer == Guid.Empty || requestPlacePieceCommand.GetFromPlayer() == fromPlayer)
							{
								def.Resolve();
								return true;
							}
						}
					}
				}
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Position is compared by X and Y, with null meaning any. useNut has no wildcard and must
	/// equal the command's flag.
	/// </summary>
	public Promise OnRequestPlaceSquirrel(Guid playerId, Coordinate position, bool useNut)
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(RequestPlaceSquirrelCommand))
			{
				RequestPlaceSquirrelCommand requestPlaceSquirrelCommand = (RequestPlaceSquirrelCommand)c;
				if ((playerId == Guid.Empty || requestPlaceSquirrelCommand.GetPlayerId() == playerId) && (position == null || (requestPlaceSquirrelCommand.GetStartCoordinate().X == position.X && requestPlaceSquirrelCommand.GetStartCoordinate().Y == position.Y)) && requestPlaceSquirrelCommand.GetUseNut() == useNut)
				{
					def.Resolve();
					return true;
				}
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Matches animal requests the same way tile requests are matched: -1 skips both the id and the
	/// position check, and null skips only the position, which is compared by bitboards.
	/// </summary>
	public Promise OnRequestPlaceAnimal(Guid playerId, int tileIndex, int orientation, bool flipped, Coordinate position)
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(RequestPlaceAnimalCommand))
			{
				RequestPlaceAnimalCommand requestPlaceAnimalCommand = (RequestPlaceAnimalCommand)c;
				Game data = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data;
				if ((playerId == Guid.Empty || requestPlaceAnimalCommand.GetPlayerId() == playerId) && (tileIndex == -1 || (requestPlaceAnimalCommand.GetAnimalId() == tileIndex && (position == null || (BB9x8.bitcount(data.GetAllPieces()[tileIndex].getBB(orientation, flipped, position) ^ data.GetAllPieces()[requestPlaceAnimalCommand.GetAnimalId()].getBB(requestPlaceAnimalCommand.GetOrientation(), requestPlaceAnimalCommand.GetFlipped(), requestPlaceAnimalCommand.GetStartCoordinate())) == 0 && BB9x8.bitcount(data.GetAllPieces()[tileIndex].getHoleBB(orientation, flipped, position) ^ data.GetAllPieces()[requestPlaceAnimalCommand.GetAnimalId()].getHoleBB(requestPlaceAnimalCommand.GetOrientation(), requestPlaceAnimalCommand.GetFlipped(), requestPlaceAnimalCommand.GetStartCoordinate())) == 0)))))
				{
					def.Resolve();
					return true;
				}
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Resolves on the next bag-refill request from playerId, or from anyone when given Guid.Empty.
	/// </summary>
	public Promise OnRequestRefillBag(Guid playerId)
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(RequestRefillBagCommand) && (playerId == Guid.Empty || ((RequestRefillBagCommand)c).GetPlayerId() == playerId))
			{
				def.Resolve();
				return true;
			}
			return false;
		});
		return def.Promise();
	}

	public Promise OnExchangeTreasures(Guid playerId, TreasureType fromTreasure, TreasureType toTreasure)
	{
		Deferred def = new Deferred();
		onCommandActions.Add(delegate(ICommand c)
		{
			if (c.GetType() == typeof(RequestExchangeTreasureCommand))
			{
				RequestExchangeTreasureCommand requestExchangeTreasureCommand = (RequestExchangeTreasureCommand)c;
				// TreasureType.COUNT on either side matches any treasure.
				if ((playerId == Guid.Empty || requestExchangeTreasureCommand.GetPlayerId() == playerId) && (fromTreasure == TreasureType.COUNT || requestExchangeTreasureCommand.GetFromTreasure() == fromTreasure) && (toTreasure == TreasureType.COUNT || requestExchangeTreasureCommand.GetToTreasure() == toTreasure))
				{
					def.Resolve();
					return true;
				}
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Runs outside tutorial mode as a no-op, so events from normal play never resolve tutorial
	/// waits. Inside tutorial mode it uses the same snapshot and removal rules as OnCommand.
	/// </summary>
	public void EventTriggered(EventType type)
	{
		if (InTutorial())
		{
			List<Func<EventType, bool>> handlers = new List<Func<EventType, bool>>(onEventActions);
			List<Func<EventType, bool>> fired = new List<Func<EventType, bool>>();
			foreach (Func<EventType, bool> item in handlers)
			{
				if (item(type))
				{
					fired.Add(item);
				}
			}
			foreach (Func<EventType, bool> handler in fired)
			{
				onEventActions.Remove(handler);
			}
		}
	}

	/// <summary>
	/// Resolves on the next occurrence of exactly this event type; the matcher is removed after
	/// firing once.
	/// </summary>
	public Promise OnEventTriggered(EventType type)
	{
		Deferred def = new Deferred();
		onEventActions.Add(delegate(EventType triggered)
		{
			if (triggered == type)
			{
				def.Resolve();
				return true;
			}
			return false;
		});
		return def.Promise();
	}

	/// <summary>
	/// Grants end-turn for the length of the wait. The Deferred in allowEndTurn makes
	/// IsEndTurnAllowed true, UpdateState shows this on the button, and any player's end-turn
	/// request resolves the wait and revokes the grant.
	/// </summary>
	public Promise DoEndTurn()
	{
		Deferred def = new Deferred();
		allowEndTurn.Add(def);
		zfMonoBehaviourSingleton<EndTurnButton>.Instance.UpdateState();
		OnRequestEndTurn().Done(delegate
		{
			allowEndTurn.Remove(def);
			zfMonoBehaviourSingleton<EndTurnButton>.Instance.UpdateState();
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Registers tile as placeable, refreshes its state so the gate takes effect, highlights its
	/// container, and with a coordinate shows a ghost target. The promise resolves on a matching
	/// placement request, after which the registration, highlight and ghost are removed. With a
	/// null coordinate any position matches and no ghost is spawned.
	/// </summary>
	public Promise DoPlaceTile(TileGO tile, int orientation, bool flipped, Coordinate coordinate)
	{
		Deferred def = new Deferred();
		placeableTiles.Add(tile);
		tile.UpdateState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		Highlight(tile.container);
		TileGO ghost = null;
		if (coordinate != null)
		{
			ghost = SpawnGhostTile(tile, orientation, flipped, coordinate);
		}
		OnRequestPlaceTile(Guid.Empty, tile.TileIndex, -1, orientation, flipped, coordinate, Guid.Empty).Done(delegate
		{
			placeableTiles.Remove(tile);
			stopHighlightForTransform.Add(tile.container);
			if (coordinate != null)
			{
				DespawnGhostTile(ghost);
			}
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Ghosts use orientation 0, unflipped. A squirrel that does not come from the main supply
	/// counts as a nut placement, so treasure-usage slot 1 is granted for the wait and the request
	/// must carry the nut flag.
	/// </summary>
	public Promise DoPlaceSquirrel(TileGO tile, Coordinate coordinate)
	{
		Deferred def = new Deferred();
		placeableTiles.Add(tile);
		tile.UpdateState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		Highlight(tile.container);
		TileGO ghost = null;
		if (coordinate != null)
		{
			ghost = SpawnGhostTile(tile, 0, flipped: false, coordinate);
		}
		bool useNut = tile.container != zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.transform;
		if (useNut)
		{
			allowTreasureUsage[1].Add(def);
			zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
			zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		}
		OnRequestPlaceSquirrel(Guid.Empty, coordinate, useNut).Done(delegate
		{
			placeableTiles.Remove(tile);
			stopHighlightForTransform.Add(tile.container);
			if (coordinate != null)
			{
				DespawnGhostTile(ghost);
			}
			if (useNut)
			{
				allowTreasureUsage[1].Remove(def);
				zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
				zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
			}
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Highlights the parent of the tile's container, and that same parent receives the stop
	/// request when the placement arrives.
	/// </summary>
	public Promise DoPlaceAnimal(TileGO tile, int orientation, bool flipped, Coordinate coordinate)
	{
		Deferred def = new Deferred();
		placeableTiles.Add(tile);
		tile.UpdateState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		Transform container = tile.container.parent;
		Highlight(container);
		TileGO ghost = null;
		if (coordinate != null)
		{
			ghost = SpawnGhostTile(tile, orientation, flipped, coordinate);
		}
		OnRequestPlaceAnimal(Guid.Empty, tile.TileIndex, orientation, flipped, coordinate).Done(delegate
		{
			placeableTiles.Remove(tile);
			stopHighlightForTransform.Add(container);
			if (coordinate != null)
			{
				DespawnGhostTile(ghost);
			}
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Grants treasure-usage slot 0 while waiting for any refill request. The counters' forbidden
	/// state and draggability are refreshed both when the grant is given and when it is revoked.
	/// </summary>
	public Promise DoRefillBag()
	{
		Deferred def = new Deferred();
		allowTreasureUsage[0].Add(def);
		zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		OnRequestRefillBag(Guid.Empty).Done(delegate
		{
			allowTreasureUsage[0].Remove(def);
			zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
			zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Opens only the single [from][to] exchange and pulses the exchange check button at 1.2 scale.
	/// It then waits for a matching exchange request, after which the grant and highlight are
	/// removed.
	/// </summary>
	public Promise DoExchangeTreasure(TreasureType fromTreasure, TreasureType toTreasure)
	{
		Deferred def = new Deferred();
		allowTreasureExchange[(int)fromTreasure][(int)toTreasure].Add(def);
		zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
		Highlight(exchangeCheckButton.transform, 1.2f);
		OnExchangeTreasures(Guid.Empty, fromTreasure, toTreasure).Done(delegate
		{
			allowTreasureExchange[(int)fromTreasure][(int)toTreasure].Remove(def);
			zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
			zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData().Data);
			stopHighlightForTransform.Add(exchangeCheckButton.transform);
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Waits for event type and optionally highlights its buttons: ToggleAnimals and Undo bounce
	/// their first child with Jump at height 15, and the others pulse at 1.2. Only ToggleAnimals
	/// and Undo get an allow-list grant here; rotate, flip and confirm rely on other gates, such as
	/// AllowConfirm for confirm.
	/// </summary>
	public Promise DoButtonClick(EventType type, bool highlight)
	{
		Deferred def = new Deferred();
		if (highlight)
		{
			Button[] buttons = GetButtons(type);
			foreach (Button button in buttons)
			{
				if (type == EventType.ToggleAnimals || type == EventType.Undo)
				{
					StartCoroutine(Jump(button.transform.GetChild(0), 15f));
				}
				else
				{
					Highlight(button.transform, 1.2f);
				}
			}
		}
		if (type == EventType.ToggleAnimals)
		{
			allowToggleAnimals.Add(def);
			zfMonoBehaviourSingleton<AnimalsManager>.Instance.UpdateAnimalsButton(resetEnableButtonJumping: false);
		}
		if (type == EventType.Undo)
		{
			allowUndo.Add(def);
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateUndoButton(undoAllowed: true);
		}
		OnEventTriggered(type).Done(delegate
		{
			// A stop request must name the transform that was highlighted, the first child for
			// jumping buttons, otherwise the highlight keeps running.
			if (highlight)
			{
				Button[] buttons2 = GetButtons(type);
				foreach (Button button2 in buttons2)
				{
					if (type == EventType.ToggleAnimals || type == EventType.Undo)
					{
						stopHighlightForTransform.Add(button2.transform.GetChild(0));
					}
					else
					{
						stopHighlightForTransform.Add(button2.transform);
					}
				}
			}
			if (type == EventType.ToggleAnimals)
			{
				allowToggleAnimals.Remove(def);
				zfMonoBehaviourSingleton<AnimalsManager>.Instance.UpdateAnimalsButton(resetEnableButtonJumping: false);
			}
			if (type == EventType.Undo)
			{
				allowUndo.Remove(def);
				zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.UpdateUndoButton(undoAllowed: true);
			}
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Returns copies of the serialized lists; any event type not listed yields an empty array.
	/// </summary>
	public Button[] GetButtons(EventType button)
	{
		switch (button)
		{
		case EventType.RotateTile:
			return rotateButtons.ToArray();
		case EventType.FlipTile:
			return flipButtons.ToArray();
		case EventType.Confirm:
			return confirmButtons.ToArray();
		case EventType.ToggleAnimals:
			return new Button[1] { animalsButton };
		case EventType.Undo:
			return new Button[1] { undoButton };
		default:
			return new Button[0];
		}
	}

	/// <summary>
	/// Permits board switching until the chosen minimap event fires: true waits for OwnMinimap and
	/// false for ForeignMinimap.
	/// </summary>
	public Promise DoSwitchBoard(bool own)
	{
		Deferred def = new Deferred();
		allowSwitchBoard.Add(def);
		OnEventTriggered(own ? EventType.OwnMinimap : EventType.ForeignMinimap).Done(delegate
		{
			allowSwitchBoard.Remove(def);
			def.Resolve();
		});
		return def.Promise();
	}

	/// <summary>
	/// Returns the Deferred so the step script decides when to revoke the grant, by resolving it.
	/// Unlike DoRefillBag, this does not refresh the treasure counters.
	/// </summary>
	public Deferred AllowTreasureUsage(TreasureType treasureType)
	{
		Deferred def = new Deferred();
		allowTreasureUsage[(int)treasureType].Add(def);
		def.Promise().Done(delegate
		{
			allowTreasureUsage[(int)treasureType].Remove(def);
		});
		return def;
	}

	/// <summary>
	/// Returns the Deferred, and resolving it revokes the grant. RotateAndFlip and SquirrelAction
	/// hold the grant only until the confirm click fires.
	/// </summary>
	public Deferred AllowConfirm()
	{
		Deferred def = new Deferred();
		allowConfirm.Add(def);
		def.Promise().Done(delegate
		{
			allowConfirm.Remove(def);
		});
		return def;
	}

	/// <summary>
	/// Turn-start hook, and it needs at least three entries in PlayerGuidsSorted. In tutorial mode,
	/// a new turn of the first sorted player always advances the tutorial. For other players only
	/// the listed steps advance; in chapter 0, for example, FirstRound and SecondRound end two
	/// scripted turns and move on when the third player's turn begins.
	/// </summary>
	public void OnNewTurn(Guid playerId)
	{
		if (!InTutorial())
		{
			return;
		}
		GameData<Game, garvoVo.Logic.INS.Model.Player, Statistics> currentGameData = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.Instance.GetCurrentGameData();
		Game data = currentGameData.Data;
		Guid guid = data.PlayerGuidsSorted[0];
		Guid guid2 = data.PlayerGuidsSorted[1];
		Guid guid3 = data.PlayerGuidsSorted[2];
		if (playerId == guid)
		{
			DoAdvanceTutorial();
			return;
		}
		switch ((Chapter)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial)
		{
		case Chapter.TilePlacement:
			switch ((C1Step)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep)
			{
			case C1Step.FirstRound:
			case C1Step.SecondRound:
				if (playerId == guid3)
				{
					DoAdvanceTutorial();
				}
				break;
			}
			break;
		case Chapter.ForestTreasures:
			switch ((C2Step)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep)
			{
			case C2Step.NutDemo:
			case C2Step.BerryDemo:
			case C2Step.BagRefillDemo:
			case C2Step.MushroomDemo:
			case C2Step.SectionDemo1:
			case C2Step.FeatherDemo1:
				DoAdvanceTutorial();
				break;
			case C2Step.NutIntro1:
			case C2Step.BerryIntro1:
			case C2Step.SectionDemo2:
			case C2Step.FeatherDemo2:
				// With hide false, the panel shown by the step being left stays up while the next
				// step adds its own, as NutIntro1 does before NutIntro2.
				DoAdvanceTutorial(hide: false);
				break;
			}
			break;
		case Chapter.Animals:
			switch ((C3Step)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep)
			{
			case C3Step.BirdBerryDemo:
			case C3Step.BirdFeatherDemo:
			case C3Step.BirdDemo:
			case C3Step.FoxDemo:
				DoAdvanceTutorial();
				break;
			// After this walk, the first two players become AI players with selected indices 1 and
			// 2 and are initialised, so the AI plays their later turns instead of scripts.
			case C3Step.EndOfWalk:
				if (playerId == guid3)
				{
					currentGameData.AiPlayers.Add(guid);
					currentGameData.AiPlayers.Add(guid2);
					data.Players[guid].IsAI = true;
					data.Players[guid2].IsAI = true;
					// SelectedAIIndex is indexed by sorted player position, not by Guid.
					zfMonoBehaviourSingleton<AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, Game>, garvoVo.Logic.INS.AI.IINSAI, Game>>.Instance.SelectedAIIndex[data.PlayerGuidsSorted.IndexOf(guid)] = 1;
					zfMonoBehaviourSingleton<AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, Game>, garvoVo.Logic.INS.AI.IINSAI, Game>>.Instance.SelectedAIIndex[data.PlayerGuidsSorted.IndexOf(guid2)] = 2;
					zfMonoBehaviourSingleton<AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, Game>, garvoVo.Logic.INS.AI.IINSAI, Game>>.Instance.InitAI(data.PlayerGuidsSorted.IndexOf(guid), data, true);
					zfMonoBehaviourSingleton<AIHolderBase<IAIObject<garvoVo.Logic.INS.AI.IINSAI, Game>, garvoVo.Logic.INS.AI.IINSAI, Game>>.Instance.InitAI(data.PlayerGuidsSorted.IndexOf(guid2), data, true);
					DoAdvanceTutorial();
				}
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Common path for every step change. It clears any continue prompt, releases a held promise
	/// whose release step is the step being left, hides panels unless hide is false, stops all
	/// highlights, and then runs the next step.
	/// </summary>
	public void DoAdvanceTutorial(bool hide = true)
	{
		advance = false;
		if (tapToContinue.gameObject.activeSelf)
		{
			SetCallToAction(string.Empty);
			tapToContinue.gameObject.SetActive(value: false);
		}
		if (clickToContinue.gameObject.activeSelf)
		{
			SetCallToAction(string.Empty);
			clickToContinue.gameObject.SetActive(value: false);
		}
		// Must run before AdvanceTutorial, because that call increments TutorialStep and the
		// comparison would then miss.
		if (holdingPromise && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep == resolvePromiseAt)
		{
			heldPromise.Resolve();
			holdingPromise = false;
		}
		if (hide)
		{
			Hide();
		}
		StopPulse();
		AdvanceTutorial();
	}

	/// <summary>
	/// Increments TutorialStep first and then runs the script for the new value, so a chapter
	/// starts at its first step only if TutorialStep was -1 beforehand. Each case either waits for
	/// a continue click on its last panel, issues scripted moves whose turn changes reach
	/// OnNewTurn, or chains promises that end in DoEndTurn or DoAdvanceTutorial. Step values past
	/// the enum match no case and do nothing.
	/// </summary>
	public void AdvanceTutorial()
	{
		GameData<Game, garvoVo.Logic.INS.Model.Player, Statistics> currentGameData = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.INS.Model.Player, Statistics>>.@_.GetCurrentGameData();
		Game data = currentGameData.Data;
		Guid guid = data.PlayerGuidsSorted[0];
		Guid guid2 = data.PlayerGuidsSorted[1];
		Guid guid3 = data.PlayerGuidsSorted[2];
		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep++;
		switch ((Chapter)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial)
		{
		case Chapter.TilePlacement:
		{
			switch ((C1Step)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep)
			{
			case C1Step.Introduction:
				// The first panel cannot be continued; the second shows the prompt once its own
				// reading time has passed.
				ShowTutorial(Corner.TopLeft, "Tutorial_000", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.TopRight, "Tutorial_001", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C1Step.GameFlow:
				ShowTutorial(Corner.BotLeft, "Tutorial_002", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					Highlight(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(data.PlayerGuidsSorted[0]).startPlayer.transform);
					ShowTutorial(Corner.BotRight, "Tutorial_003", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C1Step.PlayerPath:
				Highlight(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(data.PlayerGuidsSorted[0]).Butterfly.transform);
				// Path tiles are shown in white with no material before they pulse; StartGame's
				// UpdateState later returns them to their game-driven look.
				foreach (Transform item in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content)
				{
					item.GetComponentInChildren<TileGO>().TileImage.color = Color.white;
					item.GetComponentInChildren<TileGO>().TileImage.material = null;
					Highlight(item, 1.2f);
				}
				ShowTutorial(Corner.TopLeft, "Tutorial_004", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.TopRight, "Tutorial_005", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C1Step.StartGame:
				foreach (Transform item2 in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content)
				{
					item2.GetComponentInChildren<TileGO>().UpdateState(data);
				}
				ShowTutorial(Corner.BotLeft, "Tutorial_006", Actor.Lucy, advance: true, block: true);
				break;
			case C1Step.FirstRound:
				// Scripted turns for the first two sorted players, each placing from its own bag
				// and ending its turn. The step advances from OnNewTurn.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[0], 0, 0, flipped: false, new Coordinate(8, 7), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[1], 1, 0, flipped: false, new Coordinate(4, 4), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				break;
			case C1Step.DragAndDrop:
				SetCallToAction("drag_tile");
				ShowTutorial(Corner.TopLeft, "Tutorial_007", Actor.LadyK, advance: false, block: false);
				// No coordinate is given, so no ghost is shown. The step advances on the first
				// drop, while this placement wait stays registered and resolves later when the
				// tile is actually placed.
				DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(4).GetComponentInChildren<TileGO>(), 0, flipped: false, null);
				OnEventTriggered(EventType.DropTile).Done(delegate
				{
					DoAdvanceTutorial();
				});
				break;
			case C1Step.RotateAndFlip:
				SetCallToAction("press_rotate_flip");
				ShowTutorial(Corner.TopLeft, "Tutorial_008", Actor.Lucy, advance: false, block: false);
				// Both buttons must have been pressed before confirm is granted. The grant is
				// revoked as soon as the confirm click fires, and after the resulting interaction
				// the turn must be ended.
				MultiPromises.MultiPromise.And(DoButtonClick(EventType.RotateTile, highlight: true), DoButtonClick(EventType.FlipTile, highlight: true)).Done(delegate
				{
					SetCallToAction("press_confirm");
					Deferred confirm = AllowConfirm();
					DoButtonClick(EventType.Confirm, highlight: true).Done(delegate
					{
						confirm.Resolve();
						OnInteraction().Done(delegate
						{
							SetCallToAction("press_end_turn");
							DoEndTurn().Done(delegate
							{
								SetCallToAction(string.Empty);
							});
						});
					});
				});
				break;
			case C1Step.SecondRound:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[0], 0, 2, flipped: true, new Coordinate(8, 4), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[1], 1, 0, flipped: false, new Coordinate(6, 3), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				break;
			case C1Step.SquirrelAction:
			{
				SetCallToAction("drag_squirrel");
				// Two DropTile waits are registered and both are in the snapshot for the same
				// event, so a single drop updates the prompt and also starts the confirm flow
				// below.
				OnEventTriggered(EventType.DropTile).Done(delegate
				{
					SetCallToAction("press_confirm");
				});
				Deferred textbox = new Deferred();
				ShowTutorial(Corner.TopLeft, "Tutorial_009", Actor.Lucy, advance: false, block: false).Done(delegate
				{
					textbox.Resolve();
					ShowTutorial(Corner.BotLeft, "Tutorial_010", Actor.LadyK, advance: false, block: false);
				});
				Highlight(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.SquirrelImage.transform);
				DoPlaceSquirrel(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.MainSupplySpawnContainer.GetComponentInChildren<TileGO>(), null);
				Deferred squirrel = new Deferred();
				OnEventTriggered(EventType.DropTile).Done(delegate
				{
					Deferred confirm = AllowConfirm();
					DoButtonClick(EventType.Confirm, highlight: true).Done(delegate
					{
						confirm.Resolve();
						OnInteraction().Done(delegate
						{
							squirrel.Resolve();
						});
					});
					stopHighlightForTransform.Add(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.SquirrelImage.transform);
				});
				// End turn is offered only after the first panel's reading time has passed and the
				// confirmed squirrel interaction has arrived.
				MultiPromises.MultiPromise.And(textbox.Promise(), squirrel.Promise()).Done(delegate
				{
					SetCallToAction("press_end_turn");
					DoEndTurn().Done(delegate
					{
						SetCallToAction(string.Empty);
					});
				});
				break;
			}
			case C1Step.NextChapterTeaser:
				// Pulses the treasure squares on the second player info's board to preview the
				// next chapter.
				foreach (Transform item3 in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[1].Board.TreasureSquaresContent)
				{
					Highlight(item3, 1.2f);
				}
				ShowTutorial(Corner.TopLeft, "Tutorial_011", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.BotLeft, "Tutorial_012", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C1Step.EndOfChapter:
				EndOfChapter();
				break;
			}
			break;
		}
		case Chapter.ForestTreasures:
		{
			switch ((C2Step)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep)
			{
			case C2Step.TreasuresIntro:
				ShowTutorial(Corner.TopLeft, "Tutorial_100", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.TopRight, "Tutorial_101", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C2Step.NutIntro1:
				// A scripted move and end turn by the first player. OnNewTurn then advances with
				// hide false, so this panel stays up beside NutIntro2's.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[1], 1, 3, flipped: false, new Coordinate(6, 6), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				ShowTutorial(Corner.BotLeft, "Tutorial_102", Actor.Lucy, advance: false, block: true);
				break;
			case C2Step.NutIntro2:
				ShowTutorial(Corner.BotRight, "Tutorial_103", Actor.LadyK, advance: true, block: true);
				break;
			case C2Step.NutDemo:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[1], 1, 2, flipped: true, new Coordinate(3, 2), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceSquirrel(guid2, new Coordinate(4, 0), true);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				break;
			case C2Step.UseNut:
				SetCallToAction("place_tile_location");
				ShowTutorial(Corner.BotLeft, "Tutorial_104", Actor.Lucy, advance: false, block: false);
				// Each stage waits for an interaction before the next is set up: tile at its
				// ghost, then the nut drag, then a nut squirrel at its ghost, then end turn.
				DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(2).GetComponentInChildren<TileGO>(), 0, flipped: false, new Coordinate(3, 5)).Done(delegate
				{
					OnInteraction().Done(delegate
					{
						SetCallToAction("drag_nut");
						dragOutNutDemo.gameObject.SetActive(value: true);
						OnEventTriggered(EventType.DragNut).Done(delegate
						{
							SetCallToAction("place_squirrel_location");
							dragOutNutDemo.gameObject.SetActive(value: false);
						});
						// Registered alongside the DragNut wait, so the squirrel can be placed
						// even before that event. The demo animation is hidden only when DragNut
						// fires.
						DoPlaceSquirrel(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SquirrelSupplyManager.NutSupplySpawnContainer.GetComponentInChildren<TileGO>(), new Coordinate(5, 4)).Done(delegate
						{
							OnInteraction().Done(delegate
							{
								SetCallToAction("end_turn");
								DoEndTurn().Done(delegate
								{
									SetCallToAction(string.Empty);
								});
							});
						});
					});
				});
				break;
			case C2Step.BerryIntro1:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[1], 1, 0, flipped: false, new Coordinate(7, 2), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceSquirrel(guid, new Coordinate(8, 3), true);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				break;
			case C2Step.BerryIntro2:
				ShowTutorial(Corner.BotLeft, "Tutorial_105", Actor.LadyK, advance: true, block: true);
				break;
			case C2Step.BerryDemo:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[1], 1, 1, flipped: false, new Coordinate(7, 0), guid2);
				// A scripted placement and bag refill by the second player, followed by an end
				// turn; the OnNewTurn entry for BerryDemo then advances.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestRefillBag(guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				break;
			case C2Step.UseBerry:
				SetCallToAction("place_tile");
				ShowTutorial(Corner.TopLeft, "Tutorial_106", Actor.Lucy, advance: false, block: false);
				DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(2).GetComponentInChildren<TileGO>(), 2, flipped: false, new Coordinate(3, 6)).Done(delegate
				{
					OnInteraction().Done(delegate
					{
						SetCallToAction("drag_berry");
						dragOutBerryDemo.gameObject.SetActive(value: true);
						// DragBerry swaps the drag-out animation for the drop-into-bag one, and
						// that animation ends only when the refill request arrives.
						OnEventTriggered(EventType.DragBerry).Done(delegate
						{
							dragOutBerryDemo.gameObject.SetActive(value: false);
							dragBerryInBagDemo.gameObject.SetActive(value: true);
						});
						DoRefillBag().Done(delegate
						{
							dragBerryInBagDemo.gameObject.SetActive(value: false);
							OnInteraction().Done(delegate
							{
								SetCallToAction("end_turn");
								DoEndTurn().Done(delegate
								{
									SetCallToAction(string.Empty);
								});
							});
						});
					});
				});
				break;
			case C2Step.BagRefillIntro:
				ShowTutorial(Corner.BotLeft, "Tutorial_107", Actor.LadyK, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.BotRight, "Tutorial_108", Actor.Lucy, advance: true, block: true);
				});
				break;
			case C2Step.BagRefillDemo:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[0], 0, 1, flipped: false, new Coordinate(7, 0), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				break;
			case C2Step.MushroomIntro:
				Highlight(zfMonoBehaviourSingleton<CommonPathManager>.Instance.Content.GetChild(0));
				ShowTutorial(Corner.TopLeft, "Tutorial_109", Actor.LadyK, advance: true, block: true);
				break;
			case C2Step.MushroomDemo:
				// The second sorted player places pieces taken from the first and third players'
				// bags; the last argument names the bag owner.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid].PiecesInBag[0], 0, 3, flipped: true, new Coordinate(4, 1), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid3].PiecesInBag[0], 0, 1, flipped: false, new Coordinate(6, 0), guid3);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				break;
			case C2Step.UseMushroom:
			{
				SetCallToAction("place_tiles");
				ShowTutorial(Corner.BotLeft, "Tutorial_110", Actor.Lucy, advance: false, block: false);
				Deferred mushroom = null;
				mushroom = AllowTreasureUsage(TreasureType.Mushroom);
				// Both ghosts are shown at once and both placements are required. Mushroom usage
				// stays granted until the interaction that follows them.
				MultiPromises.MultiPromise.And(DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(guid).playerPaths[0].Content.GetChild(0).GetComponentInChildren<TileGO>(), 3, flipped: true, new Coordinate(3, 3)), DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(guid2).playerPaths[0].Content.GetChild(0).GetComponentInChildren<TileGO>(), 2, flipped: false, new Coordinate(2, 7))).Done(delegate
				{
					OnInteraction().Done(delegate
					{
						SetCallToAction("end_turn");
						mushroom.Resolve();
						DoEndTurn().Done(delegate
						{
							SetCallToAction(string.Empty);
						});
					});
				});
				break;
			}
			case C2Step.SectionDemo1:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid2].PiecesInBag[0], 0, 1, flipped: true, new Coordinate(5, 6), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid3].PiecesInBag[0], 0, 0, flipped: false, new Coordinate(5, 4), guid3);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				break;
			case C2Step.SectionDemo2:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[0], 0, 1, flipped: false, new Coordinate(8, 3), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				ShowTutorial(Corner.BotLeft, "Tutorial_111", Actor.LadyK, advance: false, block: false);
				break;
			case C2Step.FillSection:
				SetCallToAction("place_tile");
				DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(1).GetComponentInChildren<TileGO>(), 3, flipped: true, new Coordinate(5, 7)).Done(delegate
				{
					OnInteraction().Done(delegate
					{
						SetCallToAction("end_turn");
						DoEndTurn().Done(delegate
						{
							SetCallToAction(string.Empty);
						});
					});
				});
				break;
			case C2Step.FeatherIntro:
				ShowTutorial(Corner.TopLeft, "Tutorial_112", Actor.Lucy, advance: true, block: true);
				break;
			case C2Step.FeatherDemo1:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestRefillBag(guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[1], 1, 2, flipped: true, new Coordinate(5, 3), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.ForestPath[0], 2, 0, flipped: true, new Coordinate(5, 1), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				break;
			case C2Step.FeatherDemo2:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[0], 0, 1, flipped: false, new Coordinate(2, 0), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[1], 0, 1, flipped: true, new Coordinate(4, 5), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				ShowTutorial(Corner.BotLeft, "Tutorial_113", Actor.LadyK, advance: false, block: false);
				break;
			case C2Step.UseFeather:
			{
				SetCallToAction("place_tiles");
				Deferred feather = null;
				feather = AllowTreasureUsage(TreasureType.Feather);
				// Ends without waiting for an end turn and advances directly after the
				// interaction, revoking feather usage first.
				MultiPromises.MultiPromise.And(DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(0).GetComponentInChildren<TileGO>(), 0, flipped: false, new Coordinate(6, 3)), DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(1).GetComponentInChildren<TileGO>(), 3, flipped: true, new Coordinate(0, 4))).Done(delegate
				{
					OnInteraction().Done(delegate
					{
						SetCallToAction(string.Empty);
						feather.Resolve();
						DoAdvanceTutorial();
					});
				});
				break;
			}
			case C2Step.ExchangeIntro:
				ShowTutorial(Corner.TopLeft, "Tutorial_114", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					// This hint loop keeps running until ExchangeTreasures adds its stop request.
					StartCoroutine(SwitchExchangeInfo());
					ShowTutorial(Corner.BotLeft, "Tutorial_115", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C2Step.ExchangeTreasures:
				SetCallToAction("drag_nut_mushroom");
				// Stops the hint loop started in ExchangeIntro; it ends at its next 3-second
				// check.
				stopHighlightForTransform.Add(exchangeInfos);
				ShowTutorial(Corner.BotLeft, "Tutorial_116", Actor.Lucy, advance: false, block: false);
				dragOutNutDemo.gameObject.SetActive(value: true);
				OnEventTriggered(EventType.DragNut).Done(delegate
				{
					dragOutNutDemo.gameObject.SetActive(value: false);
					dragNutInMushroomDemo.gameObject.SetActive(value: true);
				});
				DoExchangeTreasure(TreasureType.Nut, TreasureType.Mushroom).Done(delegate
				{
					dragNutInMushroomDemo.gameObject.SetActive(value: false);
					OnInteraction().Done(delegate
					{
						SetCallToAction("end_turn");
						DoEndTurn().Done(delegate
						{
							SetCallToAction(string.Empty);
						});
					});
				});
				break;
			case C2Step.TreasureInfos:
				// Desktop view skips the hold gesture and shows a plain panel with a continue
				// prompt.
				if (zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled)
				{
					ShowTutorial(Corner.TopLeft, "Tutorial_117_Desktop", Actor.LadyK, advance: true, block: true);
					break;
				}
				SetCallToAction("hold_treasure");
				ShowTutorial(Corner.TopLeft, "Tutorial_117", Actor.LadyK, advance: false, block: false);
				Highlight(zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.Images, 1.2f);
				// The highlights stop when the info opens, and the step advances only after it
				// closes again.
				OnEventTriggered(EventType.TreasureInfoOpen).Done(delegate
				{
					StopHighlight(zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.Images);
					OnEventTriggered(EventType.TreasureInfoClose).Done(delegate
					{
						SetCallToAction(string.Empty);
						DoAdvanceTutorial();
					});
				});
				break;
			case C2Step.SniffSniff:
				ShowTutorial(Corner.TopLeft, "Tutorial_118", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.TopRight, "Tutorial_119", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C2Step.NextChapterTeaser:
				ShowTutorial(Corner.TopLeft, "Tutorial_120", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.TopRight, "Tutorial_121", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C2Step.EndOfChapter:
				EndOfChapter();
				break;
			}
			break;
		}
		case Chapter.Animals:
		{
			switch ((C3Step)zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep)
			{
			case C3Step.AnimalsIntro:
				// Desktop view continues by click; other views must press the animals button,
				// which is granted and bounced for that one press.
				ShowTutorial(Corner.TopLeft, "Tutorial_200", Actor.Lucy, advance: false, block: false).Done(delegate
				{
					if (zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled)
					{
						ShowTutorial(Corner.TopRight, "Tutorial_201_Desktop", Actor.LadyK, advance: true, block: true);
					}
					else
					{
						ShowTutorial(Corner.TopRight, "Tutorial_201", Actor.LadyK, advance: false, block: false).Done(delegate
						{
							SetCallToAction("press_animals");
							DoButtonClick(EventType.ToggleAnimals, highlight: true).Done(delegate
							{
								SetCallToAction(string.Empty);
								DoAdvanceTutorial();
							});
						});
					}
				});
				break;
			case C3Step.HedgehogIntro:
				ShowTutorial(Corner.BotLeft, "Tutorial_202", Actor.Lucy, advance: true, block: true);
				break;
			case C3Step.HedgehogDemo:
				// Advances after the next interaction of any player rather than at a turn change.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceAnimal(guid, (int)AnimalType.Hedgehog4, 1, flipped: false, new Coordinate(8, 5));
				OnInteraction().Done(delegate
				{
					DoAdvanceTutorial();
				});
				break;
			case C3Step.BirdBerryIntro:
				ShowTutorial(Corner.BotLeft, "Tutorial_203", Actor.Lucy, advance: true, block: true);
				break;
			case C3Step.BirdBerryDemo:
				// Two refills are requested, so the second interaction wait is registered inside
				// the first one's Done. Registering both up front would let a single interaction
				// satisfy both.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestRefillBag(guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestRefillBag(guid);
				OnInteraction().Done(delegate
				{
					OnInteraction().Done(delegate
					{
						DoAdvanceTutorial();
					});
				});
				break;
			case C3Step.BirdFeatherIntro:
				ShowTutorial(Corner.TopLeft, "Tutorial_204", Actor.Lucy, advance: true, block: true);
				break;
			case C3Step.BirdFeatherDemo:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[5], 5, 3, flipped: false, new Coordinate(4, 1), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid].PiecesInBag[3], 3, 0, flipped: true, new Coordinate(2, 0), guid);
				OnInteraction().Done(delegate
				{
					OnInteraction().Done(delegate
					{
						DoAdvanceTutorial();
					});
				});
				break;
			case C3Step.BirdIntro:
				ShowTutorial(Corner.BotLeft, "Tutorial_205", Actor.Lucy, advance: true, block: true);
				break;
			case C3Step.BirdDemo:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceAnimal(guid, (int)AnimalType.Bird3, 3, flipped: false, new Coordinate(4, 0));
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				break;
			case C3Step.FoxIntro:
				ShowTutorial(Corner.BotLeft, "Tutorial_206", Actor.LadyK, advance: true, block: true);
				break;
			case C3Step.FoxDemo:
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid2].PiecesInBag[4], 4, 2, flipped: false, new Coordinate(4, 7), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceSquirrel(guid2, new Coordinate(3, 5), true);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlaceAnimal(guid2, (int)AnimalType.Fox4, 2, flipped: false, new Coordinate(4, 3));
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				break;
			case C3Step.PlaceSalamander:
			{
				SetCallToAction("place_animal");
				ShowTutorial(Corner.BotLeft, "Tutorial_207", Actor.Lucy, advance: false, block: false);
				// Opens the animals panel if it is closed, so the animal tile at TilePositions[2]
				// child 1 can be dragged to its ghost.
				if (!zfMonoBehaviourSingleton<AnimalsManager>.Instance.gameObject.activeSelf)
				{
					zfMonoBehaviourSingleton<AnimalsManager>.Instance.Toggle();
				}
				TileGO animalTile = zfMonoBehaviourSingleton<AnimalsManager>.Instance.TilePositions[2].GetChild(1).GetComponentInChildren<TileGO>();
				DoPlaceAnimal(animalTile, 3, flipped: false, new Coordinate(3, 5)).Done(delegate
				{
					OnInteraction().Done(delegate
					{
						SetCallToAction("place_tiles");
						Deferred feather2 = null;
						feather2 = AllowTreasureUsage(TreasureType.Feather);
						// Outside desktop view, and with the panel still open, the learner is
						// prompted to close it. The two tile waits below run in parallel with that
						// prompt.
						if (!zfMonoBehaviourSingleton<DesktopViewManager>.Instance.DesktopViewEnabled && zfMonoBehaviourSingleton<AnimalsManager>.Instance.gameObject.activeSelf)
						{
							SetCallToAction("press_animals");
							DoButtonClick(EventType.ToggleAnimals, highlight: true).Done(delegate
							{
								SetCallToAction("place_tiles");
							});
						}
						MultiPromises.MultiPromise.And(DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(1).GetComponentInChildren<TileGO>(), 1, flipped: false, new Coordinate(2, 1)), DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetChild(4).GetComponentInChildren<TileGO>(), 1, flipped: true, new Coordinate(0, 2))).Done(delegate
						{
							OnInteraction().Done(delegate
							{
								SetCallToAction("end_turn");
								feather2.Resolve();
								DoEndTurn().Done(delegate
								{
									SetCallToAction(string.Empty);
								});
							});
						});
					});
				});
				break;
			}
			case C3Step.EndOfWalk:
				// Scripted turns for the first two players, each placing pieces from other
				// players' bags, before OnNewTurn turns those two players into AI players.
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid2].PiecesInBag[0], 0, 0, flipped: false, new Coordinate(3, 6), guid2);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid, data.Players[guid3].PiecesInBag[0], 0, 2, flipped: false, new Coordinate(2, 5), guid3);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid].PiecesInBag[0], 0, 1, flipped: false, new Coordinate(1, 3), guid);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestPlacePiece(guid2, data.Players[guid3].PiecesInBag[1], 0, 1, flipped: true, new Coordinate(7, 6), guid3);
				zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(guid2);
				// Undo is shown again and back is hidden, and the counters are refreshed for the
				// free play that follows.
				undoButton.gameObject.SetActive(value: true);
				backButton.gameObject.SetActive(value: false);
				zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateForbiddenState(data);
				zfMonoBehaviourSingleton<TreasureCounterManager>.Instance.UpdateDraggability(data);
				break;
			case C3Step.SwitchBoard:
				ShowTutorial(Corner.TopRight, "Tutorial_208", Actor.LadyK, advance: false, block: false).Done(delegate
				{
					ShowTutorial(Corner.BotRight, "Tutorial_209", Actor.Lucy, advance: false, block: false).Done(delegate
					{
						SetCallToAction("press_foreign_minimap");
						Highlight(foreignMinimaps, 1.2f);
						// Foreign board first, then own board, with twice the GUI movement
						// duration between the stages so each board switch can finish.
						DoSwitchBoard(own: false).Done(delegate
						{
							StopHighlight(foreignMinimaps);
							Hide();
							Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, delegate
							{
								SetCallToAction("press_own_minimap");
								Highlight(ownMinimap, 1.2f);
								DoSwitchBoard(own: true).Done(delegate
								{
									StopHighlight(ownMinimap);
									Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2f, delegate
									{
										SetCallToAction(string.Empty);
										DoAdvanceTutorial();
									});
								});
							});
						});
					});
				});
				break;
			case C3Step.UndoTurn:
				SetCallToAction("place_tile");
				ShowTutorial(Corner.TopLeft, "Tutorial_210", Actor.LadyK, advance: false, block: false);
				// Takes the first TileGO anywhere under the path content and waits for it without
				// a ghost. CanConfirm's rule for chapter 2, step 14 allows confirming it anywhere,
				// and then undo is granted for one press.
				DoPlaceTile(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].playerPaths[0].Content.GetComponentInChildren<TileGO>(), 0, flipped: false, null).Done(delegate
				{
					SetCallToAction("press_undo");
					DoButtonClick(EventType.Undo, highlight: true).Done(delegate
					{
						SetCallToAction(string.Empty);
						Hide();
						OnInteraction().Done(delegate
						{
							DoAdvanceTutorial();
						});
					});
				});
				break;
			case C3Step.TreasureCounters:
				Highlight(treasureCounters);
				ShowTutorial(Corner.BotLeft, "Tutorial_211", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.BotRight, "Tutorial_212", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C3Step.MiniIiles:
				StopHighlight(treasureCounters);
				Highlight(zfMonoBehaviourSingleton<CommonPathManager>.Instance.Content.GetChild(0));
				// Pulses the first common-path slot plus every container there that holds a
				// miniature tile.
				foreach (TileContainer componentsInChild in zfMonoBehaviourSingleton<CommonPathManager>.Instance.Content.GetComponentsInChildren<TileContainer>())
				{
					if (componentsInChild.Tile != null && componentsInChild.Tile.IsMiniature())
					{
						Highlight(componentsInChild.transform);
					}
				}
				{
					foreach (PlayerInfo playerInfo in zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos)
					{
						// Players with a single path have no second path to highlight.
						if (playerInfo.playerPaths.Length <= 1)
						{
							continue;
						}
						TileContainer[] componentsInChildren = playerInfo.playerPaths[1].Content.GetComponentsInChildren<TileContainer>();
						foreach (TileContainer transform in componentsInChildren)
						{
							Highlight(transform.transform);
						}
					}
					ShowTutorial(Corner.TopRight, "Tutorial_213", Actor.Lucy, advance: true, block: true);
					break;
				}
			case C3Step.OtherButtons:
				Highlight(settingsButton.transform);
				ShowTutorial(Corner.TopLeft, "Tutorial_214", Actor.LadyK, advance: true, block: true);
				break;
			case C3Step.EndOfGame:
				// Scrolls the common path back to its beginning before the two closing panels.
				zfMonoBehaviourSingleton<CommonPathManager>.Instance.ScrollToBeginning();
				ShowTutorial(Corner.BotLeft, "Tutorial_215", Actor.Lucy, advance: false, block: true).Done(delegate
				{
					ShowTutorial(Corner.BotRight, "Tutorial_216", Actor.LadyK, advance: true, block: true);
				});
				break;
			case C3Step.BallThrow:
				ShowTutorial(Corner.TopLeft, "Tutorial_217", Actor.Lucy, advance: true, block: true);
				break;
			case C3Step.CrossPromo:
				// Plays the ball throw and its sound, then shows the last panel after a 2-second
				// delay.
				zfMonoBehaviourSingleton<VisitorsManager>.Instance.ThrowBall();
				MonoBehaviourSingleton<SoundManager>.Instance.Play("ThrowBall");
				Run.After(2f, delegate
				{
					ShowTutorial(Corner.TopRight, "Tutorial_218", Actor.LadyK, advance: true, block: true);
				});
				break;
			// The last chapter's end, so EndOfChapter offers to keep playing instead of starting
			// another chapter.
			case C3Step.EndOfChapter:
				EndOfChapter();
				break;
			}
			break;
		}
		}
	}
}
