/*
 * Statistics display whose additional-stat and clear hooks add nothing to the base behavior.
 */
using garvoVo.Logic.INS.Model;

public class StatisticsComponent : StatisticsManager<Statistics>
{
	protected override void AdditionalStats(Statistics statistics)
	{

	}

	protected override void ClearAdditional()
	{

	}
}
