/*
 * Holds the game's shared names and settings as static members: string keys for entity properties,
 * Tag, EventGroup and EventID values, music and sound resource paths, file paths under
 * Application.dataPath, and the user's display and audio settings. Other code can refer to a
 * member instead of retyping its string, so changing a value here changes it for every user of
 * that member. Tag and event fields are built by static initializers, and their attributes carry a
 * label string and, for some, a line of help text. MUSIC starts a theme only when that theme isn't
 * already the current track, and SETTINGS.Apply pushes the stored settings out to localization,
 * the screen and the sound controllers.
 */
using UnityEngine;
using System.Collections.Generic;

using Refugees.EditorAttributes;
using Refugees.Common.Events;
using Refugees.Common.Types;

namespace Refugees.Game
{
    /// <summary>
    ///  List all non-standart properties and their names
    /// </summary>
    public static class PROPERTIES
    {
        /// <summary>
        /// These are plain static strings, not const or readonly, so any code can reassign a key at
        /// run time; a copy taken before the change keeps the old string.
        /// </summary>
        public static string ATTACK_ID = "attack";
        public static string AGILITY_ID = "agility";
        public static string DEFENSE_ID = "defense";
        public static string ENERGY_ID = "energy";
        public static string MOVE_COST_ID = "move_cost";
        public static string HEAL_ID = "heal_amount";
        public static string CALORIC_ID = "caloric_value";
        public static string STRESS_ID = "stress_value";
        public static string COST_ID = "cost";
        public static string HUNT_ID = "hunting";
        public static string TRADE_ID = "trader_luck";
        public static string COOK_ID = "cook_id";
        public static string EXPLORATION_ID = "explore_radius";

        public static string DAMAGE_ID = "damage";
        public static string CRIT_DAMAGE_ID = "crit";

        public static string WEAPON_MIN_DAMAGE_ID = "minDamage";
        public static string WEAPON_MAX_DAMAGE_ID = "maxDamage";
        public static string WEAPON_CRIT_DAMAGE_ID = "criticalDamage";
        public static string WEAPON_ACCURACY_ID = "accuracy";
        public static string WEAPON_TYPE_ID = "weaponType";
        public static string ITEM_HEALTH_ID = "item_health";
        /// <summary>
        /// Unlike its neighbours this field has no _ID suffix, but it holds a key string the same
        /// way.
        /// </summary>
        public static string ITEM_HEALTH_MAX = "item_health_max";
        public static string WEAPON_RELIABILITY_ID = "reliability";

        public static string BROKEN_ITEM_SPRITE_ID = "broken_item_sprite";
        public static string WEAPON_IMPROVEMENT_ID = "weapon_improvement";

        public static string LUCK_ID = "luck";
        public static string LOOT_CHANCE_ID = "loot_chance";


        /// <summary>
        /// This is a number kept beside the keys rather than a key, and like them it is mutable.
        /// </summary>
        public static int WEAPON_MAX_RELIABILITY = 3;


        /// <summary>
        /// The walking height of 7.5 sits 4.0 below the standing height of 11.5.
        /// </summary>
        public static float CAMERA_WORLD_WALK_HEIGHT = 7.5f;
        public static float CAMERA_WORLD_STAY_HEIGHT = 11.5f;


    }

    /// <summary>
    /// Every field is static readonly, so each Tag object is built once when the class is
    /// initialized and its reference can't be replaced afterwards. The [Tag] attribute adds a label
    /// string, and CITY, QUEST and GENERATED_EVENT have none.
    /// </summary>
    public static class TAGS
    {
        [Tag("item")]
        public static readonly Tag WEAPON = new Tag("weapon");
        [Tag("item")]
        public static readonly Tag FOOD = new Tag("food");
        [Tag("item")]
        public static readonly Tag HEAL = new Tag("health");
        [Tag("item")]
        public static readonly Tag STRESS = new Tag("stress");
        [Tag("item")]
        public static readonly Tag ARTIFACT = new Tag("artifact");
        [Tag("item")]
        public static readonly Tag REPAIR = new Tag("repair");
        [Tag("item")]
        public static readonly Tag WEAPON_IMPROVE = new Tag("weapon_improve");


        /// <summary>
        /// PLAYER_PAWN and PLAYER_TAG are built from the same string "player" but are separate
        /// objects with different [Tag] labels. Whether they compare as equal depends on Tag's own
        /// comparison.
        /// </summary>
        [Tag("pawn")]
        public static readonly Tag PLAYER_PAWN = new Tag("player");


        [Tag("player")]
        public static readonly Tag PLAYER_TAG = new Tag("player");

        public static readonly Tag CITY = new Tag("city");

        public static readonly Tag QUEST = new Tag("quest");

        public static readonly Tag GENERATED_EVENT = new Tag("gen_event");
    }


    /// <summary>
    /// List of all event_group.
    /// </summary>
    public static class EVENT_GROUPS
    {
        /// <summary>
        /// Static initializers run top to bottom, so the four EventGroup.New calls happen in this
        /// order. The numbers 0 to 3 in the help text are fixed strings and won't follow the fields
        /// if they are reordered.
        /// </summary>
        [HelpWindowItem("Event Groups", "GAME_MODE_EVENT_GROUP = 0")]
        public static readonly EventGroup GAME_MODE_EVENT_GROUP = EventGroup.New();

        [HelpWindowItem("Event Groups", "WORLD_EVENT_GROUP = 1")]
        public static readonly EventGroup WORLD_EVENT_GROUP = EventGroup.New();

        [HelpWindowItem("Event Groups", "BATTLE_EVENT_GROUP = 2")]
        public static readonly EventGroup BATTLE_EVENT_GROUP = EventGroup.New();

        [HelpWindowItem("Event Groups", "UI_EVENT_GROUP = 3")]
        public static readonly EventGroup UI_EVENT_GROUP = EventGroup.New();
    }



    /// <summary>
    /// Each EventID ties a field to the string passed to EventID.New, and the help text repeats
    /// that pair by hand. Renaming an id string therefore means editing its HelpWindowItem text as
    /// well.
    /// </summary>
    public static class EVENTS
    {
        [Tag("battle_action")]
        [HelpWindowItem("Events", "ATTACK = attack")]
        public static readonly EventID ATTACK = EventID.New("attack");

        // World events.
        [Tag("Common")]
        [HelpWindowItem("Events", "NEW_DAY = new_day")]
        public static readonly EventID NEW_DAY = EventID.New("new_day");
        /// <summary>
        /// Some fields list HelpWindowItem before Tag and others after it; both forms attach the
        /// same two attributes.
        /// </summary>
        [HelpWindowItem("Events", "MAP_UPDATE = map_update")]
        [Tag("Common")]
        public static readonly EventID MAP_UPDATE = EventID.New("map_update");
        [Tag("Common")]
        [HelpWindowItem("Events", "FOW_UPDATE = fow_update")]
        public static readonly EventID FOW_UPDATE = EventID.New("fow_update");
        [Tag("gamemode_action")]
        public static readonly EventID GAME_MODE_BEGIN = EventID.New("game_mode_begin");
        [Tag("gamemode_action")]
        public static readonly EventID GAME_MODE_END = EventID.New("game_mode_end");

        [Tag("gamemode_action")]
        public static readonly EventID ENTER_CAMP = EventID.New("enter_camp");
        [Tag("gamemode_action")]
        public static readonly EventID EXIT_CAMP = EventID.New("exit_camp");

        [Tag("gamemode_action")]
        public static readonly EventID ENTER_WORLD = EventID.New("enter_world");
        [Tag("gamemode_action")]
        public static readonly EventID EXIT_WORLD = EventID.New("exit_world");

        [Tag("gamemode_action")]
        public static readonly EventID ENTER_BATTLE = EventID.New("enter_battle");
        [Tag("gamemode_action")]
        public static readonly EventID EXIT_BATTLE = EventID.New("exit_battle");

        [Tag("gamemode_action")]
        public static readonly EventID END_BATTLE = EventID.New("end_battle");
        [Tag("gamemode_action")]
        public static readonly EventID WIN_BATTLE = EventID.New("win_battle");

        [Tag("Common")]
        public static readonly EventID WORLD_CONQUERE_UPDATE = EventID.New("world_conquere_update");
        [Tag("Common")]
        public static readonly EventID GAME_MOVE = EventID.New("game_move");


        // Pawn events
        public static readonly EventID PAWN_TAKE_HEALTH = EventID.New("pawn_take_health");
        public static readonly EventID PAWN_TAKE_ENERGY = EventID.New("pawn_take_energy");
        public static readonly EventID PAWN_TAKE_HUNGER = EventID.New("pawn_take_hunger");

        /// <summary>
        /// Each ADD event mirrors a TAKE event above for the same stat: health, energy and hunger.
        /// </summary>
        public static readonly EventID PAWN_ADD_HEALTH = EventID.New("pawn_add_health");
        public static readonly EventID PAWN_ADD_ENERGY = EventID.New("pawn_add_energy");
        public static readonly EventID PAWN_ADD_HUNGER = EventID.New("pawn_add_hunger");

        // PawnGroup events
        [Tag("pawn_group_action")]
        public static readonly EventID PAWNS_GROUP_MOVED = EventID.New("pawn_group_move");
        [Tag("pawn_group_action")]
        public static readonly EventID GAINED_XP = EventID.New("gained_xp");
        [Tag("pawn_group_action")]
        public static readonly EventID LEVELUP = EventID.New("level_up");

        // Camp events.
        [Tag("camp")]
        [HelpWindowItem("Events", "CAMP_REST = camp_rest")]
        public static readonly EventID CAMP_REST = EventID.New("camp_rest");
        [Tag("camp")]
        [HelpWindowItem("Events", "CAMP_COOK = camp_cook")]
        public static readonly EventID CAMP_COOK = EventID.New("camp_cook");
        [HelpWindowItem("Events", "HEAL = heal")]
        [Tag("camp")]
        public static readonly EventID HEAL = EventID.New("heal");
        [HelpWindowItem("Events", "CAMP_HUNT = camp_hunt")]
        [Tag("camp")]
        public static readonly EventID CAMP_HUNT = EventID.New("camp_hunt");
        [HelpWindowItem("Events", "CAMP_EXPLORE = camp_explore")]
        [Tag("camp")]
        public static readonly EventID CAMP_EXPLORE = EventID.New("camp_explore");
        /// <summary>
        /// The field is named CAMP_GUARD, but its id string is camp_protection, and the help text
        /// shows that pair. Anything that refers to this event by its string must use
        /// camp_protection.
        /// </summary>
        [HelpWindowItem("Events", "CAMP_GUARD = camp_protection")]
        [Tag("camp")]
        public static readonly EventID CAMP_GUARD = EventID.New("camp_protection");
        [HelpWindowItem("Events", "CAMP_ABILITY_USE = camp_ability_use")]
        [Tag("camp")]
        public static readonly EventID CAMP_ABILITY_USE = EventID.New("camp_ability_use");

        [Tag("ui")]
        public static readonly EventID UI_REFRESH = EventID.New("ui_refresh");

        [Tag("battle_action")]
        public static readonly EventID BATTLE_NEW_TURN = EventID.New("battle_new_turn");
        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_START_TURN = EventID.New("player_start_turn");
        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_END_TURN = EventID.New("player_end_turn");
        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_MOVED = EventID.New("player_moved");
        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_STOPED = EventID.New("player_stoped");

        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_MOVE = EventID.New("player_move");
        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_PATH_CHANGED = EventID.New("player_path_changed");
        [Tag("pawn_group_action")]
        public static readonly EventID PLAYER_ADD_ITEM = EventID.New("player_add_item");

        [Tag("game_action")]
        [HelpWindowItem("Events", "GROUP_SPAWNED = group_spawned")]
        public static readonly EventID GROUP_SPAWNED = EventID.New("group_spawned");
        [Tag("game_action")]
        [HelpWindowItem("Events", "CHARACTER_UNLOCKED = character_unlocked")]
        public static readonly EventID CHARACTER_UNLOCKED = EventID.New("character_unlocked");
        [Tag("game_action")]
        [HelpWindowItem("Events", "TRADE_OPEN = trade_open")]
        public static readonly EventID TRADE_OPEN = EventID.New("trade_open");
        [Tag("game_action")]
        [HelpWindowItem("Events", "TRADE_CLOSE = trade_close")]
        public static readonly EventID TRADE_CLOSE = EventID.New("trade_close");
        [HelpWindowItem("Events", "TRADE = trade")]
        [Tag("game_action")]
        public static readonly EventID TRADE = EventID.New("trade");
        [HelpWindowItem("Events", "TRADE_BUY = trade_buy")]
        [Tag("game_action")]
        public static readonly EventID TRADE_BUY = EventID.New("trade_buy");
        [HelpWindowItem("Events", "TRADE_SELL = trade_sell")]
        [Tag("game_action")]
        public static readonly EventID TRADE_SELL = EventID.New("trade_sell");
        [Tag("game_action")]
        [HelpWindowItem("Events", "QUEST_DONE = quest_done")]
        public static readonly EventID QUEST_DONE = EventID.New("quest_done");
        [Tag("game_action")]
        [HelpWindowItem("Events", "CURRENCY_CHANGED = currency_changed")]
        public static readonly EventID CURRENCY_CHANGED = EventID.New("currency_changed");

        [Tag("settings")]
        [HelpWindowItem("Events", "SETTINGS_GOOD_CLOUDS_CHANGED = settings_good_clouds_changed")]
        public static readonly EventID SETTINGS_GOOD_CLOUDS_CHANGED = EventID.New("settings_good_clouds_changed");

        /// <summary>
        /// These last five events carry neither a [Tag] nor a help entry.
        /// </summary>
        public static readonly EventID GROUP_WEAPON_CHANGE = EventID.New("group_weapon_change");

        public static readonly EventID PLAYER_PAWN_MAX_STRESS_REACHED = EventID.New("player_pawn_max_stress_reached");

        public static readonly EventID PLAYER_PAWN_HUNGER_REACHED = EventID.New("player_pawn_hunger_reached");

        public static readonly EventID PLAYER_INVENTORY_UPDATE = EventID.New("player_inventory_update");

        public static readonly EventID ACTIVE_ITEM_USED = EventID.New("active_item_used");
    }



    /// <summary>
    /// Each Play method checks the current track first, so calling it again while its theme is
    /// playing does nothing instead of restarting the theme. The check compares the path strings by
    /// value with ==.
    /// </summary>
    public static class MUSIC
    {
        public static string MAIN_MENU_THEME="Music/ost/refugees_main";
        public static string WORLD_THEME="Music/ost/refugees_map_01";
        public static string BATTLE_THEME="Music/ost/refugees_battle";
        public static void PlayMainMenu()
        {
            if (Refugees.Sound.MusicController.GetCurrent()==MAIN_MENU_THEME)
                return;
            Refugees.Sound.MusicController.Play(MAIN_MENU_THEME, true, 1.0f);
        }
        public static void PlayWorld()
        {
            if (Refugees.Sound.MusicController.GetCurrent() == WORLD_THEME)
                return;
            Refugees.Sound.MusicController.Play(WORLD_THEME, true, 1.0f);
        }
        public static void PlayBattle()
        {
            if (Refugees.Sound.MusicController.GetCurrent() == BATTLE_THEME)
                return;
            Refugees.Sound.MusicController.Play(BATTLE_THEME, true, 1.0f);
        }
    }

    public static class SOUNDS
    {
        /// <summary>
        /// The sounds are held in an array, so code that picks a sound by index depends on this
        /// order. The array and its entries can also be replaced at run time.
        /// </summary>
        public static string[] sounds = { "Sound/Attack", "Sound/Attack2", "Sound/Backpack", "Sound/Click", "Sound/Slot", "Sound/Text1", "Sound/Text2", "Sound/Text3", "Sound/Text4", };
    }

    public static class PATHES
    {
        /// <summary>
        /// LOCALIZATION_PATH copies the directory name once, when the class is initialized.
        /// Reassigning LOCALIZATION_DIR_NAME later changes GetLocalizationDirPath but leaves
        /// LOCALIZATION_PATH as it was.
        /// </summary>
        public static string LOCALIZATION_DIR_NAME = "Localization";
        public static string LOCALIZATION_PATH = LOCALIZATION_DIR_NAME;

        /// <summary>
        /// This holds only a file name; GetConfigPath joins it to Application.dataPath on every
        /// call.
        /// </summary>
        public static string MAIN_CONFIG = "config.ini";

        public static string ITEMS_DIR = "Items";
        public static string GROUPS_DIR = "Groups";
        public static string PAWNS_DIR = "Pawns";

        public static string GetLocalizationDirPath()
        {
            // Path.Combine joins Unity's data folder and the directory name with the platform
            // separator, rebuilt on each call from the current field value.
            return System.IO.Path.Combine(Application.dataPath, LOCALIZATION_DIR_NAME); 
        }

        public static string GetDataPath()
        {
            return Application.dataPath;
        }

        /// <summary>
        /// MAIN_CONFIG here is the file name in PATHES, not CONFIG_LOADER.MAIN_CONFIG, so
        /// config.ini lives directly inside Application.dataPath.
        /// </summary>
        public static string GetConfigPath()
        {
            return System.IO.Path.Combine(GetDataPath(), MAIN_CONFIG);
        }
    }

    /// <summary>
    /// CONFIG_LOADER.SetConfig passes these fields by ref to the config getters and FillConfig
    /// reads them back, so they are the values that get loaded and saved. The initializers give
    /// 1920x1080 at 60, full screen, both volumes at 1.0, language en and goodClouds on.
    /// </summary>
    public static class SETTINGS
    {
        public static int width = 1920;
        public static int height = 1080;
        public static int refreshRate = 60;
        public static bool fullScreen = true;
        public static float soundVolume = 1.0f;
        public static float musicVolume = 1.0f;
        public static string language = "en";
        public static bool goodClouds = true;

        /// <summary>
        /// The order is language first, then resolution, then the two volumes. goodClouds is not
        /// applied here. Screen.SetResolution takes fullScreen as its third argument and
        /// refreshRate as its fourth.
        /// </summary>
        public static void Apply()
        {
            LocalizationManager.SetLocalization(language);
            Screen.SetResolution(width, height, fullScreen, refreshRate);
            Sound.SoundController.SetVolume(soundVolume);
            Sound.MusicController.SetVolume(musicVolume);
        }

        /// <summary>
        /// Copies all eight fields into the caller's variables in parameter order. They are value
        /// types and an immutable string, so later edits to the caller's copies leave SETTINGS
        /// unchanged until they are assigned back.
        /// </summary>
        public static void GetSettings(ref int w, ref int h, ref int r, ref bool fs, ref float sv, ref float mv, ref string lang, ref bool gc)
        {
            w = width;
            h = height;
            r = refreshRate;
            fs = fullScreen;
            sv = soundVolume;
            mv = musicVolume;
            lang = language;
            gc = goodClouds;
        }
    }
}
