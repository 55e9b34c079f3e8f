/*
 * Fills two fixed sets of leaderboard rows from ranking lists: the top entries and the entries
 * around the local player. It can also clear both sets or go back to the profile menu.
 */
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

public class RankingManager : zfMonoBehaviourSingleton<RankingManager>
{
	public RankData[] Top10Ranks;

	public RankData[] CloseRanks;

	public void BackClicked()
	{
		zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.MenuToProfile(null);
	}

	public void Clear()
	{
		RankData[] top10Ranks = this.Top10Ranks;
		for (int i = 0; i < top10Ranks.Length; i++)
		{
			top10Ranks[i].Clear();
		}
		top10Ranks = this.CloseRanks;
		for (int i = 0; i < top10Ranks.Length; i++)
		{
			top10Ranks[i].Clear();
		}
	}

	public void Init(List<RankingEntry> top10, List<RankingEntry> mySegment, System.Guid ownID)
	{
		// Stops at whichever is shorter, rows or entries. For example, 10 rows and 7 entries leave
		// rows 7 to 9 with their previous contents unless Clear ran first.
		for (int i = 0; i < this.Top10Ranks.Length && top10.Count > i; i++)
		{
			RankingEntry rankingEntry = top10[i];
			this.Top10Ranks[i].Init(rankingEntry.Rank, rankingEntry.EloScore, rankingEntry.DisplayName, rankingEntry.AccountId, rankingEntry.AccountId == ownID);
		}
		for (int j = 0; j < this.CloseRanks.Length && mySegment.Count > j; j++)
		{
			RankingEntry rankingEntry2 = mySegment[j];
			this.CloseRanks[j].Init(rankingEntry2.Rank, rankingEntry2.EloScore, rankingEntry2.DisplayName, rankingEntry2.AccountId, rankingEntry2.AccountId == ownID);
		}
	}
}
