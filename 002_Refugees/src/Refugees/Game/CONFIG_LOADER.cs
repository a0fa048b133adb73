/*
 * Moves settings between a ConfigMap and the static CONSTANTS and SETTINGS fields. SetConfig keeps
 * the map as MAIN_CONFIG and reads each key into its matching field. FillConfig writes those same
 * fields back under the same keys, and SaveConfig writes MAIN_CONFIG to the config path. Enums are
 * stored as ints and bools as 1 or 0, so a map filled by FillConfig reads back through SetConfig
 * to the same values.
 */
using Refugees.Config;

namespace Refugees.Game
{
    public static class CONFIG_LOADER
    {
        public static ConfigMap MAIN_CONFIG = new ConfigMap();
        public static ConfigMap GAMEPLAY_CONFIG;

        public static void SetConfig(ConfigMap config)
        {
            // MAIN_CONFIG becomes this very map, so FillConfig(MAIN_CONFIG) followed by SaveConfig
            // writes into the map that was loaded.
            MAIN_CONFIG = config;

            // An enum field can't be passed as ref int, so each one goes through an int local that
            // starts at the field's current value and is cast back after GetInt.
            int loc_type = (int)CONSTANTS.LOCALIZATION_LOAD_TYPE;
            config.GetInt("LOCALIZATION_LOAD_TYPE", ref loc_type);
            CONSTANTS.LOCALIZATION_LOAD_TYPE = (DATA_LOAD_TYPE)loc_type;

            int ent_type = (int)CONSTANTS.ENTITIES_LOAD_TYPE;
            config.GetInt("ENTITIES_LOAD_TYPE", ref ent_type);
            CONSTANTS.ENTITIES_LOAD_TYPE = (DATA_LOAD_TYPE)ent_type;

            int tr_type = (int)CONSTANTS.TRIGGERS_LOAD_TYPE;
            config.GetInt("TRIGGERS_LOAD_TYPE", ref tr_type);
            CONSTANTS.TRIGGERS_LOAD_TYPE = (DATA_LOAD_TYPE)tr_type;

            int want_db = (int)CONSTANTS.DEBUG_MODE;
            config.GetInt("DEBUG_MODE", ref want_db);
            CONSTANTS.DEBUG_MODE = (DEBUG_MODE)want_db;



            config.GetInt("DAY_MOVES_LENGTH", ref CONSTANTS.DAY_MOVES_LENGTH);



            config.GetInt("SETTINGS_width", ref SETTINGS.width);
            config.GetInt("SETTINGS_height", ref SETTINGS.height);
            config.GetInt("SETTINGS_refreshRate", ref SETTINGS.refreshRate);
            // Only a stored 1 gives true, so 0, 2 or -1 all turn fullScreen off; goodClouds below
            // follows the same rule.
            int fs = SETTINGS.fullScreen ? 1 : 0;
            config.GetInt("SETTINGS_fullScreen", ref fs);
            SETTINGS.fullScreen = fs == 1;
            config.GetFloat("SETTINGS_soundVolume", ref SETTINGS.soundVolume);
            config.GetFloat("SETTINGS_musicVolume", ref SETTINGS.musicVolume);
            config.GetString("SETTINGS_language", ref SETTINGS.language);
            int gc = SETTINGS.goodClouds ? 1 : 0;
            config.GetInt("SETTINGS_goodClouds", ref gc);
            SETTINGS.goodClouds = gc == 1;
        }

        public static void FillConfig(ConfigMap config)
        {
            // Keys and encodings here must match the ones read in SetConfig, or a saved value
            // won't load back into its field.
            config.Set("LOCALIZATION_LOAD_TYPE", (int)CONSTANTS.LOCALIZATION_LOAD_TYPE);
            config.Set("ENTITIES_LOAD_TYPE", (int)CONSTANTS.ENTITIES_LOAD_TYPE);
            config.Set("TRIGGERS_LOAD_TYPE", (int)CONSTANTS.TRIGGERS_LOAD_TYPE);
            config.Set("DEBUG_MODE", (int)CONSTANTS.DEBUG_MODE);

            config.Set("DAY_MOVES_LENGTH", CONSTANTS.DAY_MOVES_LENGTH);

            config.Set("SETTINGS_width", SETTINGS.width);
            config.Set("SETTINGS_height", SETTINGS.height);
            config.Set("SETTINGS_refreshRate", SETTINGS.refreshRate);
            config.Set("SETTINGS_fullScreen", SETTINGS.fullScreen ? 1 : 0);
            config.Set("SETTINGS_soundVolume", SETTINGS.soundVolume);
            config.Set("SETTINGS_musicVolume", SETTINGS.musicVolume);
            config.Set("SETTINGS_language", SETTINGS.language);
            config.Set("SETTINGS_goodClouds", SETTINGS.goodClouds ? 1 : 0);
        }

        /// <summary>
        /// Writes MAIN_CONFIG, which is empty until SetConfig has run. Call FillConfig on it first
        /// so that changed settings are saved.
        /// </summary>
        public static void SaveConfig()
        {
            ConfigIO.Write(PATHES.GetConfigPath(), MAIN_CONFIG);
        }
    }
}
