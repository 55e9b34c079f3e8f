/*
 * Fills the small profile from two server requests keyed by the profile's ID. If either request
 * fails, it shows a blocking error whose Ok button hides it again.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.INS.Model;

/// <summary>
/// Component that listens to statistic messages.
/// </summary>
public class SmallProfileComponent : SmallProfileManager
{
	protected override void GetRank()
	{

		MessageManager.GameHub.Ranking(new GuidSignal(ID)).Done(delegate(RankingReplySignal signal)
		{
			// The rank number is parsed from MyRankName starting at its fifth character and picks
			// the one rank image left visible; a parsed 3 shows only RankImages[3].
			int index = Convert.ToInt32(signal.RankingInfo.MyRankName.Substring(4));
			for (int i = 0; i < RankImages.Length; i++)
			{
				RankImages[i].gameObject.SetActive(i == index);
			}

		}).Fail(delegate (RankingReplySignal signal)
		{
			string txt = "An error occured";

			LoadingBlockerManager.Instance.ShowBlock(txt, "Ok", delegate
			{
				LoadingBlockerManager.Instance.HideBlock();
			});
		}
		);
	}

	protected override void GetStatistics()
	{
		// The shared statistics display is cleared first, so earlier values are gone before the
		// new reply fills the texts.
		zfMonoBehaviourSingleton<StatisticsManager<Statistics>>.Instance.Clear();

		MessageManager.GameHub.Statistics(new GuidSignal(ID)).Done(
			delegate(StatisticsReplySignal signal)
			{


				ELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
				GamesWonText.text = signal.GameStatistics.WonMatches.ToString();
				GamesLostText.text = signal.GameStatistics.LostMatches.ToString();
				GamesPlayedText.text = signal.GameStatistics.PlayedMatches.ToString();

			}).Fail(delegate (StatisticsReplySignal reply)
		{
			string txt = "An error occured";

			LoadingBlockerManager.Instance.ShowBlock(txt, "Ok", delegate
			{
				LoadingBlockerManager.Instance.HideBlock();
			});
		}
		);
	}
}
