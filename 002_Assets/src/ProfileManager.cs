/*
 * Loads the profile's game statistics from the game hub and shows them in two places: the shared
 * StatisticsManager and this profile's own text fields. A failed request shows a blocking message,
 * and dismissing it runs ProfileClicked.
 */
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base;
using garvoVo.Logic.INS.Controller;
using garvoVo.Logic.INS.Model;
using I2.Loc;
using Promises;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;

public class ProfileManager : ProfileManagerBase
{
    protected override void LoadStatistics()
    {
        // Cleared before the request so that old values are not shown while it is pending or if it
        // fails.
        StatisticsManager<Statistics>.Instance.Clear();
        MessageManager.GameHub.Statistics(new GuidSignal(ID))
        .Done(signal =>
        {
            // The highest-ELO field is filled with the current ELO score, the same value as
            // ELOText.
            StatisticsManager<Statistics>.Instance.HighestELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
            ELOText.text = signal.GameStatistics.CurrentELOScore.ToString();

            StatisticsManager<Statistics>.Instance.WonMatchesText.text = signal.GameStatistics.WonMatches.ToString();
            GamesWonText.text = signal.GameStatistics.WonMatches.ToString();

            StatisticsManager<Statistics>.Instance.LostMatchesText.text = signal.GameStatistics.LostMatches.ToString();
            GamesLostText.text = signal.GameStatistics.LostMatches.ToString();

            StatisticsManager<Statistics>.Instance.PlayedMatchesText.text = signal.GameStatistics.PlayedMatches.ToString();
            GamesPlayedText.text = signal.GameStatistics.PlayedMatches.ToString();

            // The friendly-match counts go only to the profile fields, not to StatisticsManager.
            FriendlyGamesLostText.text = signal.GameStatistics.LostFriendlyMatches.ToString();
            FriendlyGamesPlayedText.text = signal.GameStatistics.PlayedFriendlyMatches.ToString();
            FriendlyGamesWonText.text = signal.GameStatistics.WonFriendlyMatches.ToString();

            // Runs after the texts are set; the `as` cast passes null if GameStatistics is not a
            // Statistics instance.
            StatisticsManager<Statistics>.Instance.Init(signal.GameStatistics as Statistics);
        }).Fail(reply =>
        {
            string issueString = "An error occured";
            // Pressing Ok hides the blocker and calls ProfileClicked.
            LoadingBlockerManager.Instance.ShowBlock(issueString, "Ok", () =>
            {
                LoadingBlockerManager.Instance.HideBlock();
                ProfileClicked();
            });
        });
    }
}
