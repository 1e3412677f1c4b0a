/*
 * String constants that the analytics manager passes as the category, type and subtype of each
 * packet. Each const is compiled into the code that uses it, so changing a value needs that code
 * rebuilt.
 */
namespace Echo
{
	public class EchoAnalyticsConstants
	{
	//------------------------------------------------------------------------------------------------
		public const string
			EchoAnalyticsCategoryFlow = "flow",
			EchoAnalyticsCategoryPurchase = "purchase";

		/// <summary>
		/// These are event type names. The StartTurn constant carries the value "start_game", which
		/// is what StartGamePacket sends.
		/// </summary>
		public const string
            EchoAnalyticsTypeAppLaunch = "app_launch",
			EchoAnalyticsTypeStartTurn = "start_game",
			EchoAnalyticsTypePlayerDied = "player_died";

		/// <summary>
		/// Subtypes label which statistic a player-died packet carries in its value field.
		/// </summary>
		public const string
			EchoAnalyticsSubtypeBonusScore = "bonus_score",
			EchoAnalyticsSubtypeDestructionScore = "destruct_score",
			EchoAnalyticsSubtypeDistance = "distance",
			EchoAnalyticsSubtypeScore = "score",
			EchoAnalyticsSubtypeXp = "xp";
	//------------------------------------------------------------------------------------------------
	}
}
