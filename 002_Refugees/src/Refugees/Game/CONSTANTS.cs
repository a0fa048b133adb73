/*
 * Central game settings. Named string ids for pawn group types each carry a HelpWindowItem
 * attribute with a category and a text, and GROUP_TYPES gathers a subset of them as tags. Below
 * that sit tuning numbers for pawns, groups, day length and walking, and the source used to load
 * entities, triggers and localization, plus the debug mode.
 */
using Refugees.Common.Types;
using Refugees.Data;
using Refugees.EditorAttributes;
using Refugees.Game;

namespace Refugees.Game
{
	public static class CONSTANTS
	{
		#region GROUP TYPES

		[HelpWindowItem( "CONSTANTS", "PAWNS_GROUP_TYPE_ATTRIBUTE_ID = groupType" )]
		public const string PAWNS_GROUP_TYPE_ATTRIBUTE_ID = "group_type";

		[HelpWindowItem( "CONSTANTS", "RED_LIGHT_GROUP_TYPE = red_light" )]
		public const string RED_LIGHT_GROUP_TYPE = "red_light";

		[HelpWindowItem( "CONSTANTS", "MARAUDERS_GROUP_TYPE = marauders" )]
		public const string MARAUDERS_GROUP_TYPE = "marauders";

		[HelpWindowItem( "CONSTANTS", "FANATICS_GROUP_TYPE = fanatics" )]
		public const string FANATICS_GROUP_TYPE = "fanatics";

		[HelpWindowItem( "CONSTANTS", "REFUGEES_GROUP_TYPE = refugees" )]
		public const string REFUGEES_GROUP_TYPE = "refugees";

		[HelpWindowItem( "CONSTANTS", "SOLIDERS_GROUP_TYPE = soliders" )]
		public const string SOLIDERS_GROUP_TYPE = "soliders";

		[HelpWindowItem( "CONSTANTS", "JOURNALISTS_GROUP_TYPE = journalists" )]
		public const string JOURNALISTS_GROUP_TYPE = "journalists";

		[HelpWindowItem( "CONSTANTS", "CUSTOM_GROUP_TYPE = custom" )]
		public const string CUSTOM_GROUP_TYPE = "custom";

		/// <summary>
		/// Holds four of the seven group type ids; red_light, fanatics and custom are not in this
		/// list. Each string becomes a Tag through a conversion from string.
		/// </summary>
		public static readonly Tag[] GROUP_TYPES = new Tag[]
		{
			MARAUDERS_GROUP_TYPE,
			REFUGEES_GROUP_TYPE,
			SOLIDERS_GROUP_TYPE,
			JOURNALISTS_GROUP_TYPE
		};

		#endregion

		/// <summary>
		/// These are mutable static fields, not constants, so any code can change them at run time
		/// and every reader sees the new value.
		/// </summary>
		public static int PAWN_MAX_ABILITY = 3;

		public static int BATTLE_SPOT_MAX_ABILITY = 3;

		public static int GROUP_MAX_PAWNS = 5;

		public static int DAY_MOVES_LENGTH = 5;

		/// <summary>
		/// A slow walk costs twice a normal one: 2 against 1.
		/// </summary>
		public static int WALK_COST_SLOW = 2;
		public static int WALK_COST_NORMAL = 1;

		public static DATA_LOAD_TYPE ENTITIES_LOAD_TYPE = DATA_LOAD_TYPE.RESOURCES;

		public static DATA_LOAD_TYPE TRIGGERS_LOAD_TYPE = DATA_LOAD_TYPE.LIBRARY;
		
		public static DATA_LOAD_TYPE LOCALIZATION_LOAD_TYPE = DATA_LOAD_TYPE.EXTERNAL;

		public static DEBUG_MODE DEBUG_MODE = DEBUG_MODE.NONE;
	}
}
