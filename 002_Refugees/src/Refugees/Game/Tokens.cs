/*
 * Holds token names as string constants in one static class. Most carry a HelpWindowItem attribute
 * whose first argument files them under Tokens and whose second pairs a readable label with the
 * token's value. The last block has no attribute. Because these are const, their values are copied
 * into referencing code at compile time, so changing one means rebuilding callers.
 */
using System;
using UnityEngine;
using Refugees.EditorAttributes;

namespace Refugees.Game
{
    public static class TOKENS
	{
		/// <summary>
		/// The right side of each help text is the token's value, not its field name: this field is
		/// OTHER_GROUP_ID_TOKEN, but its value is OTHER_GROUP_ID_INTER.
		/// </summary>
		[HelpWindowItem("Tokens", "Last Group ID = OTHER_GROUP_ID_INTER")]
		public const string OTHER_GROUP_ID_TOKEN = "OTHER_GROUP_ID_INTER";

		[HelpWindowItem("Tokens", "Last Pawn ID = PAWN_ID")]
		public const string PAWN_ID_TOKEN = "PAWN_ID";
		/// <summary>
		/// The constant fixes index 0 of the PLAYER_LAST_DEAD_PAWN_{n} pattern that its help text
		/// describes.
		/// </summary>
		[HelpWindowItem("Tokens", "Last dead player pawn = PLAYER_LAST_DEAD_PAWN_{n}")]
		public const string PLAYER_LAST_DEAD_PAWN = "PLAYER_LAST_DEAD_PAWN_0";
		[HelpWindowItem("Tokens", "Random Playe Pawn = RANDOM_PLAYER_PAWN")]
		public const string RANDOM_PLAYER_PAWN = "RANDOM_PLAYER_PAWN";
		[HelpWindowItem("Tokens", "Last PLAYER_LAST_ADDED_ITEM ID = PLAYER_LAST_ADDED_ITEM")]
		public const string PLAYER_LAST_ADDED_ITEM = "PLAYER_LAST_ADDED_ITEM";

		[HelpWindowItem("Tokens", "Last Trigger ID = LAST_TRIGGER")]
		public const string LAST_TRIGGER = "LAST_TRIGGER";

		[HelpWindowItem("Tokens", "Last Event Location = LAST_EVENT_POINT")]
		public const string LAST_EVENT_POINT = "LAST_EVENT_POINT";

		[HelpWindowItem("Tokens", "Current Item = CURRENT_ITEM")]
		public const string CURRENT_ITEM_TOKEN = "CURRENT_ITEM";

		[HelpWindowItem("Tokens", "Laste items bought in trade = TRADE_BOUGHT_ITEMS")]
		public const string TRADE_BOUGHT_ITEMS = "TRADE_BOUGHT_ITEMS";

		[HelpWindowItem("Tokens", "Laste items sold in trade = TRADE_SOLD_ITEMS")]
		public const string TRADE_SOLD_ITEMS = "TRADE_SOLD_ITEMS";

		/// <summary>
		/// The stored value is lowercase trade_count_id, while the help text shows TRADES_COUNT_ID,
		/// so the two strings differ in case.
		/// </summary>
		[HelpWindowItem("Tokens", "Laste items sold in trade = TRADES_COUNT_ID")]
		public const string TRADES_COUNT_ID = "trade_count_id";

		[HelpWindowItem("Tokens", "Heal use count = HEAL_COUNT_ID")]
		public const string HEAL_COUNT_ID = "HEAL_COUNT_ID";

		[HelpWindowItem("Tokens", "Camp Hunt count = HUNT_COUNT_ID")]
		public const string HUNT_COUNT_ID = "HUNT_COUNT_ID";

		[HelpWindowItem("Tokens", "Finished quests count = QUEST_COUNTER_ID")]
		public const string QUEST_COUNTER_ID = "QUEST_COUNTER_ID";

	    /// <summary>
	    /// From here on no token carries a HelpWindowItem attribute, and each value equals its
	    /// field name.
	    /// </summary>
	    public const string LAST_UNLOCKED_PAWN = "LAST_UNLOCKED_PAWN";

		public const string ITEMS_BOUGHT_TOTAL_COST = "ITEMS_BOUGHT_TOTAL_COST";
		public const string ITEMS_SOLD_TOTAL_COST = "ITEMS_SOLD_TOTAL_COST";
		public const string PLAYER_PAWN_MAX_STRESSED = "PLAYER_PAWN_MAX_STRESSED";
		public const string PLAYER_PAWN_HUNGRY = "PLAYER_PAWN_HUNGRY";
		public const string GROUP_PAWNS_COUNT_BEFORE_BATTLE = "GROUP_PAWNS_COUNT_BEFORE_BATTLE";
		public const string GROUP_TOTAL_HEALTH_BEFORE_BATTLE = "GROUP_TOTAL_HEALTH_BEFORE_BATTLE";
		public const string PLAYER_MAX_STRESS_WAS_REACHED = "PLAYER_MAX_STRESS_WAS_REACHED";
		public const string PLAYER_HUNGER_WAS_REACHED = "PLAYER_HUNGER_WAS_REACHED";
		public const string OTHER_GROUP_COUNT_BEFORE_BATTLE = "OTHER_GROUP_COUNT_BEFORE_BATTLE";
		public const string PLAYER_START_PAWNS = "PLAYER_START_PAWNS";
		public const string GROUP_A_WEAPONS_BEFORE_BATTLE = "GROUP_A_WEAPONS_BEFORE_BATTLE";
		public const string GROUP_A_TACKTICS_BEFORE_BATTLE = "GROUP_A_TACKTICS_BEFORE_BATTLE";
		public const string REPAIRED_ITEMS_COUNT = "REPAIRED_ITEMS_COUNT";
	}
}
