/*
 * Lets controller bumpers and triggers switch menu tabs. Each frame, Update reads the MenuManager
 * singleton's current Tab and calls one of its Clicked methods to move to a neighbouring tab. The
 * bumpers fire on button-down and step forward. The triggers step back and fire only when their
 * axis crosses 0.5 upward, which needs the previous frame's axis values kept in two fields. The
 * else-if chain lets at most one of the four inputs act per frame, checked in the order left
 * bumper, left trigger, right bumper, right trigger.
 */
using UnityEngine;

public class ControllerMenuTabManager : MonoBehaviour
{
    /// <summary>
    /// Trigger axis readings from the previous frame, used to detect the upward crossing of 0.5 so
    /// that a held trigger fires once rather than every frame.
    /// </summary>
    private float oldLeftTrigger;
    private float oldRightTrigger;
    void Update()
    {
        // The left bumper walks the side row: any main tab goes to Profile, Profile to Messages
        // and Messages to MoreGames, while both MoreGames tabs are the end and do nothing.
        if (Input.GetButtonDown("Left Bumper"))
        {
            switch (zfMonoBehaviourSingleton<MenuManager>.Instance.Tab)
            {
                case MenuManager.MenuTab.NewGame1:
                case MenuManager.MenuTab.NewGame2:
                case MenuManager.MenuTab.NewGame3:
                case MenuManager.MenuTab.RunningGames:
                case MenuManager.MenuTab.Tutorial:
                case MenuManager.MenuTab.Options:
                case MenuManager.MenuTab.DLC:
                case MenuManager.MenuTab.Credits:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.ProfileClicked();
                    break;
                case MenuManager.MenuTab.Profile:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.MessagesClicked();
                    break;
                case MenuManager.MenuTab.Messages:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.MoreGamesClicked();
                    break;
                case MenuManager.MenuTab.MoreGames:
                case MenuManager.MenuTab.AsmodeeMoreGames:
                    break;
            }
        }
        else if (Input.GetAxis("Left Trigger") >= 0.5f && oldLeftTrigger < 0.5f)
        {
            // The left trigger reverses the left bumper: the MoreGames tabs go back to Messages
            // and Messages to Profile, Profile stays on Profile, and any main tab jumps to
            // MoreGames.
            switch (zfMonoBehaviourSingleton<MenuManager>.Instance.Tab)
            {
                case MenuManager.MenuTab.NewGame1:
                case MenuManager.MenuTab.NewGame2:
                case MenuManager.MenuTab.NewGame3:
                case MenuManager.MenuTab.RunningGames:
                case MenuManager.MenuTab.Tutorial:
                case MenuManager.MenuTab.Options:
                case MenuManager.MenuTab.DLC:
                case MenuManager.MenuTab.Credits:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.MoreGamesClicked();
                    break;
                case MenuManager.MenuTab.Profile:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.ProfileClicked();
                    break;
                case MenuManager.MenuTab.Messages:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.ProfileClicked();
                    break;
                case MenuManager.MenuTab.MoreGames:
                case MenuManager.MenuTab.AsmodeeMoreGames:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.MessagesClicked();
                    break;
            }
        }
        else if (Input.GetButtonDown("Right Bumper"))
        {
            // The right bumper walks the main row forward from any NewGame tab to RunningGames,
            // then Tutorial, Options, DLC and Credits, and stops at Credits; any side-row tab
            // calls PlayClicked.
            switch (zfMonoBehaviourSingleton<MenuManager>.Instance.Tab)
            {
                case MenuManager.MenuTab.NewGame1:
                case MenuManager.MenuTab.NewGame2:
                case MenuManager.MenuTab.NewGame3:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.RunningClicked();
                    break;
                case MenuManager.MenuTab.RunningGames:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.TutorialClicked();
                    break;
                case MenuManager.MenuTab.Tutorial:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.OptionsClicked();
                    break;
                case MenuManager.MenuTab.Options:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.DLCClicked();
                    break;
                case MenuManager.MenuTab.DLC:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.CreditsClicked();
                    break;
                case MenuManager.MenuTab.Credits:
                    break;
                case MenuManager.MenuTab.Profile:
                case MenuManager.MenuTab.Messages:
                case MenuManager.MenuTab.MoreGames:
                case MenuManager.MenuTab.AsmodeeMoreGames:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.PlayClicked();
                    break;
            }
        }
        else if (Input.GetAxis("Right Trigger") >= 0.5f && oldRightTrigger < 0.5f)
        {
            // The right trigger walks the main row back from Credits to DLC, Options, Tutorial and
            // RunningGames; RunningGames and the NewGame tabs call PlayClicked, and any side-row
            // tab jumps to Credits.
            switch (zfMonoBehaviourSingleton<MenuManager>.Instance.Tab)
            {
                case MenuManager.MenuTab.NewGame1:
                case MenuManager.MenuTab.NewGame2:
                case MenuManager.MenuTab.NewGame3:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.PlayClicked();
                    break;
                case MenuManager.MenuTab.RunningGames:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.PlayClicked();
                    break;
                case MenuManager.MenuTab.Tutorial:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.RunningClicked();
                    break;
                case MenuManager.MenuTab.Options:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.TutorialClicked();
                    break;
                case MenuManager.MenuTab.DLC:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.OptionsClicked();
                    break;
                case MenuManager.MenuTab.Credits:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.DLCClicked();
                    break;
                case MenuManager.MenuTab.Profile:
                case MenuManager.MenuTab.Messages:
                case MenuManager.MenuTab.MoreGames:
                case MenuManager.MenuTab.AsmodeeMoreGames:
                    zfMonoBehaviourSingleton<MenuManager>.Instance.CreditsClicked();
                    break;
            }
        }
        // These values are stored after every branch, even when a bumper took the frame, so a
        // trigger that crosses 0.5 in the same frame as a bumper press is not acted on later.
        // Example: a left axis of 0.3 last frame and 0.7 now fires once; at 0.7 the next frame the
        // old value is 0.7, so nothing fires until the axis drops below 0.5.
        oldLeftTrigger = Input.GetAxis("Left Trigger");
        oldRightTrigger = Input.GetAxis("Right Trigger");
    }
}
