/*
 * Sets up the online custom-game lobby through a chain of promises: identity register-or-login,
 * then the LP login, then the own profile, then the friends list. Each step runs only inside the
 * previous step's Done callback. When the friends arrive, the local player goes into the first
 * drop slot. Each mutually accepted friend who also has this game becomes a clickable entry. If
 * any friends exist at all, a copy-on-drag AI entry is added.
 */
using System;
using System.Linq;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.Profile;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class INSNewGameManager : NewGameManager
{
    public override void InitCustomGame()
    {
        Clear();

        // Shuffle is stored as an int; only the value 1 turns the toggle on, and the default is 0.
        SuffleToggle.isOn = 1 == PlayerPrefs.GetInt("Shuffle", 0);
        mode = GameManagerMode.Online;

        zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.RegisterOrLogin().Done(() =>
        {
            zfMonoBehaviourSingleton<LPManager>.Instance.Login().Done(s =>
            {
                zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyProfile.Done(info =>
                {
                    Assets._GarvoVoLibs.Net.Net.Social.Friends(new GuidSignal(info.garvoVoId)).Done(signal =>
                    {
                        //Player1
                        GameObject player1DragDrop = Instantiate(MenuPlayerDragPrefab);
                        // The local player's entry is built from the profile, with a FriendInfo
                        // carrying its id and display name.
                        player1DragDrop.GetComponent<MenuPlayer>().Init(true, false, 0, info.DisplayName, new FriendInfo
                        {
                          garvoVoAccountID = info.garvoVoId,
                          DisplayName = info.DisplayName  
                        }, info.ProfilePicUrl);
                        player1DragDrop.transform.SetParent(DropHandlers[0].transform);
                        // The drop handler is given its content and checks it before the slot is
                        // registered with SetPlayer as index 0.
                        DropHandlers[0].GetComponent<PlayerDropHandler>().Content = player1DragDrop;
                        DropHandlers[0].GetComponent<PlayerDropHandler>().CheckContent();
                        SetPlayer(player1DragDrop.GetComponent<MenuPlayer>(), 0);
                        player1DragDrop.transform.localPosition = new Vector3();
                        player1DragDrop.transform.localScale = new Vector3(1, 1, 1);
                        player1DragDrop.transform.localRotation = Quaternion.identity;
                        // The prefab may carry either drag handler type, and whichever is present
                        // is switched to horizontal dragging.
                        if (player1DragDrop.GetComponent<PlayerDragHandler>() != null)
                        {
                            player1DragDrop.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                        }
                        else
                        {
                            player1DragDrop.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                        }

                        // This checks the raw friend count, so the info panel hides even if no
                        // friend passes the filter below.
                        if (signal.Friends.Count > 0)
                        {
                            PlayerInfo.gameObject.SetActive(false);
                        }

                        // Only friends whose game list contains this game's prefix are kept.
                        var friends = from friendInfo in signal.Friends where friendInfo.GamesInfo.Games.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManager>.Instance.GamePrefix) select friendInfo;
                        foreach (var f in friends)
                                            {
                                                // Both sides must have accepted the friendship;
                                                // otherwise the friend is skipped.
                                                if (!f.AcceptedOther || !f.AcceptedSelf)
                                                    continue;

                                                var player = Instantiate(MenuPlayerDragPrefab);
                                                player.GetComponent<MenuPlayer>().Init(false, false, 0, f.DisplayName, f, f.ProfilePicUrl);
                                                player.transform.SetParent(PlayerContainer);
                                                player.transform.localPosition = new Vector3();
                                                player.transform.localScale = new Vector3(1, 1, 1);
                                                player.transform.localRotation = Quaternion.identity;
                                                // player is declared inside the loop, so each click
                                                // listener captures its own entry.
                                                player.GetComponent<Button>().onClick.AddListener(() => PlayerClicked(player));
                                            }

                                            // This also uses the unfiltered count, so with zero
                                            // friends there is no AI entry either.
                                            if (signal.Friends.Count > 0)
                                            {
                                                //Add Copy Drag Element
                                                GameObject aiPlayerDragDrop = Instantiate(MenuPlayerCopyDragPrefab);
                                                // The AI entry uses the copy-drag prefab, and the
                                                // same picture key is given to its FriendInfo and to
                                                // Init.
                                                aiPlayerDragDrop.GetComponent<MenuPlayer>().Init(false, true, 0, "AI", new FriendInfo{ DisplayName = "AI", IsAI = true, ProfilePicUrl = "AI_2" }, "AI_2");

                                                aiPlayerDragDrop.transform.SetParent(PlayerContainer);
                                                aiPlayerDragDrop.transform.localPosition = new Vector3();
                                                aiPlayerDragDrop.transform.localScale = new Vector3(1, 1, 1);
                                                aiPlayerDragDrop.transform.localRotation = Quaternion.identity;
                                                aiPlayerDragDrop.GetComponent<Button>().onClick.AddListener(() => PlayerClicked(aiPlayerDragDrop));
                                            }
                                        });
                                    });
                                });
                            });
    }
}
