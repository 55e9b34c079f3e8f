/*
 * Sets up push notifications when the component starts and routes the app whenever the user opens
 * a notification. The handler reads a game GUID from the notification's "Id" entry. An empty GUID
 * only moves the user through the intro or menus. A non-empty GUID opens that game, either by
 * asking MessageManager to switch to it or, while the intro is still blocking, by queuing a
 * fetch-and-reload. The static cancel flag links the loading blocker's Cancel button to that
 * queued fetch.
 */
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.INS.Model;
using _GarvoVoLibs;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignalInit : MonoBehaviour
{
    private static OneSignal.NotificationOpened NotificationHandler;

    private void Start()
    {
        Db.LogError("Setup Onesignal");
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER")
        .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
        .HandleNotificationOpened(HandleNotificationOpened)
        .EndInit();
    }

    /// <summary>
    /// Cleared each time a notification is opened and set by the blocker's Cancel button, so a game
    /// reply that arrives after Cancel is dropped instead of reloading the game.
    /// </summary>
    private static bool cancel = false;

    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        OSNotificationPayload payload = result.notification.payload;
        Dictionary<string, object> additionalData = payload.additionalData;
        cancel = false;
        // Throws if additionalData has no "Id" key, if its value is not a string (the `as` cast
        // gives null), or if the string is not a valid GUID.
        Guid gameid = new Guid(additionalData["Id"] as string);
        // With no game id, the target depends on app state: still in the intro, then skip it; in
        // the menu with no current game, then open the running games; inside a game, then return
        // to the menu.
        if (gameid == Guid.Empty)
        {
            if (!IntroManager.Instance.acceptcontinue)
            {
                Debug.Log("OneSignal SkipAll");
                IntroManager.Instance.SkipAll();
            }
            else if (GameHolder.Instance.CurrentGameGuid == Guid.Empty)
            {
                Debug.Log("OneSignal RunningClicked");
                MenuManager.Instance.RunningClicked();
            }
            else
            {
                Debug.Log("OneSignal RequestBacktoMenu");
                MessageManager.Instance.RequestBackToMenu();
            }
        }
        else
        {
            if (!IntroManager.Instance.acceptcontinue)
            {
                Debug.Log("OneSignal SkipAll and load game");
                IntroManager.Instance.SkipAll();
                // The load is not run now: the steps are stored on IntroManager as
                // AfterStartAction after SkipAll is called.
                IntroManager.Instance.AfterStartAction = () =>
                {
                    MenuManager.Instance.PlayClicked();
                    LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"), I2.Loc.ScriptLocalization.Get("Cancel"), () =>
                    {
                        cancel = true;
                        LoadingBlockerManager.Instance.HideBlock();
                    });
                    var gameHub = MessageManager.GameHub;
                    gameHub.Game(new GameSignal { GameId = gameid }).Done((GameReplySignal<Game> reply2) =>
                    {
                        // Set when the user pressed Cancel while the request was in flight; the
                        // blocker is already hidden then.
                        if (cancel)
                            return;
                        LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
                        // Replaces any cached entry for this id, so ReloadGame on the next line
                        // reads the freshly fetched data.
                        GameHolder.Instance.Games[gameid] = new GameData<Game, Player, Statistics>
                        {
                            Data = reply2.Game
                        };
                        LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));
                        MenuManager.Instance.ReloadGame(GameHolder.Instance.Games[gameid].Data);
                    });
                };
            }
            else
                if (GameHolder.Instance.CurrentGameGuid != gameid)
            {
                Debug.Log("OneSignal load game");
                MessageManager.Instance.RequestChangeGame(gameid);
            }
        }
    }
}
