/*
 * Static entry point of the game. Init runs before the first scene loads and brings up, in order,
 * logging, settings, configs, the core managers, sound, Steam, stats, achievements and pawn
 * unlockers. The rest manages one current GameSession: SetGame hands its saved arrays of items,
 * pawns, groups and triggers to EntityManager and TriggersManager, and SaveGame gathers them back.
 * Reset clears those managers; LoadGame and SetDefaultGame call it, and SetGame calls it when a
 * session is already set. A log file in the persistent data folder records startup info and every
 * Log call.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Refugees.Game.Entities;
using FastSerialization;
using FastSerialization.SM;
using Refugees.Common.Events;
using Refugees.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using Refugees.Util;
using Refugees.Game;
using UnityEngine.UI;
using Steamworks;
using Refugees.Config;

namespace Refugees.Game
{
    public static class RefugeesGame
    {
        #region INITIAL_PROCESS
        public static GameSession currentSession = null;
        /// <summary>
        /// Set before the localization check that can end Init early, so IsInitialized can report
        /// true for a partly initialised game.
        /// </summary>
        static bool _initalized = false;
        static bool _saving = false;
        /// <summary>
        /// Created once; later InitDebugGUI calls reuse it.
        /// </summary>
        static ActionsHighwayDebuger _actionsHighwayDebuger = null;

        static void InitDebugGUI()
        {
            DebugGUI.Init();
			
            if (_actionsHighwayDebuger == null)
            {
				
                // Anchored to the bottom-right corner at the current screen size; on 1920x1080 the
                // rect starts at (1620, 952) and is 300 by 128.
                _actionsHighwayDebuger = new ActionsHighwayDebuger(new Rect(Screen.width - 300, Screen.height - 128, 300, 128), ActionsHighway.instance);
                DebugGUI.GetInstance().Attach(_actionsHighwayDebuger);
                            
            }
            DebugConsole.Init();
            DebugGUI.GetInstance().Attach(DebugConsole.instance);
        }

        static string _persistentDataPath = null;

        /// <summary>
        /// One level of history: SetGameState keeps the previous state here so SetLastGameState can
        /// restore it.
        /// </summary>
        static GAME_STATE _lastGameState = GAME_STATE.NONE;
        static GAME_STATE _gameState = GAME_STATE.NONE;

        public static FileStream _logFileStream = null;
        public static StreamWriter _logStream = null;
		
		public static void InitLogStream()
		{
			var dt = DateTime.UtcNow;
			// The name uses the UTC time to the second without zero padding, and FileMode.Create
			// overwrites any file with the same name.
			string logName = string.Format("log_{0}{1}{2}_{3}{4}{5}.log", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
			var logPath = Path.Combine(Application.persistentDataPath, logName);

			_logFileStream = new FileStream(logPath, FileMode.Create);
			_logStream = new StreamWriter(_logFileStream);

			Log("Start logging");

			Log("info:\r\n" +
				"Product : {0}\r\n" +
				"Bundle : {1}\r\n" +
				"Company : {2}\r\n" +
				"Platform : {3}\r\n" +
				"Path : {4}\r\n" +
				"Language : {5}\r\n" +
				"UnityVersion : {6}\r\n" +
				"CPU : {7}\r\n" +
				"GPU : {8}\r\n" +
				"RAM : {9}\r\n",
				Application.productName,
				Application.bundleIdentifier,
				Application.companyName,
				Application.platform,
				Application.absoluteURL,
				Application.systemLanguage,
				Application.unityVersion,
				SystemInfo.processorType,
				SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceType,
				SystemInfo.systemMemorySize
			);
		}

		/// <summary>
		/// Format arguments are applied only when some are given, so a bare message containing
		/// braces is written unchanged. Each line gets a UTC prefix padded to two digits, such as
		/// Log(09:05:03):, and is flushed at once. Before InitLogStream or after TerminateLogStream
		/// nothing is written.
		/// </summary>
		public static void Log(string format, params object[] args)
		{
			string _message = null;
			var time = DateTime.UtcNow;
			string _debug_msg = (args == null || args.Length == 0 ? format : string.Format(format, args));
			_message += string.Format("Log({0}:{1}:{2}):", time.Hour.ToString("#00"), time.Minute.ToString("#00"), time.Second.ToString("#00"));
			_message += _debug_msg;

			if (_logStream != null)
			{
				_logStream.WriteLine(_message);
				_logStream.Flush();
			}
		}

		/// <summary>
		/// Nulls both fields so later Log calls write nothing and InitLogStream can open a new
		/// file.
		/// </summary>
		public static void TerminateLogStream()
		{
			if (_logStream != null)
            {
                _logStream.Close();
            }

            if (_logFileStream != null)
            {
                _logFileStream.Close();
            }

            _logStream = null;
            _logFileStream = null;
        }

        /// <summary>
        /// The manager object survives scene loads, so it stays across the World scenes loaded by
        /// SetGame.
        /// </summary>
        static void InitSteam()
        {
            GameObject m_steamManager = new GameObject("_steam_manager_");
            GameObject.DontDestroyOnLoad(m_steamManager);
            m_steamManager.AddComponent<SteamManager>();
        }

        /// <summary>
        /// Unity calls this before the first scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            InitLogStream();

            _initalized = true;
            _persistentDataPath = Application.persistentDataPath;

            // If no localizations are found, the error goes to the debug console and none of the
            // later steps run, including Steam and achievements.
            if (!LocalizationDataUtil.FindLocalizations(PATHES.GetLocalizationDirPath()))
            {
                DebugConsole.Log(LocalizationDataUtil.GetError()); return;
            }

            // RUIntialie here settings
            SETTINGS.width = Screen.currentResolution.width;
            SETTINGS.height = Screen.currentResolution.height;
            SETTINGS.refreshRate = Screen.currentResolution.refreshRate;
            SETTINGS.fullScreen = Screen.fullScreen;

            // Picks the language from the system language: every Chinese variant maps to zhcn and
            // anything unlisted to en. These defaults are set before the config file is read.
            if (Application.systemLanguage == SystemLanguage.Russian) SETTINGS.language = "ru";
            else if (Application.systemLanguage == SystemLanguage.German) SETTINGS.language = "de";
            else if (Application.systemLanguage == SystemLanguage.French) SETTINGS.language = "fr";
            else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) SETTINGS.language = "zhcn";
            else SETTINGS.language = "en";

            // if config file exist
            // then read config file, otherwise use default settings
            ConfigMap configMap = null;
            if (ConfigIO.Read(PATHES.GetConfigPath(), ref configMap) == ConfigIO.MESSAGE.SUCCESS)
            {
                CONFIG_LOADER.SetConfig(configMap);
            }

            // load gameplay config
            // must exist any way
            var gpc = Resources.Load<TextAsset>("Data/gameplay_config");
            RDEBUG.ASSERT(gpc == null, "Gameplay config is not found!");
            // Copied into a memory stream because ConfigIO.Read takes a stream; AchievementManager
            // loads its assets the same way.
            var hfsm = new MemoryStream();
            var hfsmw = new StreamWriter(hfsm);
            hfsmw.Write(gpc.text);
            hfsmw.Flush();
            hfsm.Position = 0;

            ConfigIO.Read(hfsm, ref CONFIG_LOADER.GAMEPLAY_CONFIG);
            hfsmw.Close(); hfsm.Close();

            if (CONSTANTS.DEBUG_MODE == DEBUG_MODE.FULL) RDEBUG.Init();

            // Load modes come from CONSTANTS as numbers and are cast to each manager's enum.
            EntityManager.loadType = (ENTITY_LOAD_TYPE)CONSTANTS.ENTITIES_LOAD_TYPE;
            TriggersManager.loadMode = (TriggersManager.TRIGGER_LOAD_MODE)CONSTANTS.TRIGGERS_LOAD_TYPE;

            // Handle game properties from config file
            Camp.SetConfig(CONFIG_LOADER.GAMEPLAY_CONFIG);

            // A fresh main storage exists before any session; SetGame swaps in a saved one when
            // the session has it.
            ValuesStorage.Main = new ValuesStorage();
            ValuesStorageCommands.Init(ValuesStorage.Main);

            CoroutinesInvoker.Init();
            ActionsHighway.Init();
            InitDebugGUI();

            // make some sound
            SoundController.Init();
            MusicController.Init();
            // apply settings
            SETTINGS.Apply();

            string dir = Path.Combine(Application.persistentDataPath, "saves");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

            // Saving stays disabled unless a save file already exists; see allowSave.
            if (SaveFileExist()) allowSave = true;

            RDEBUG.LOG("SteamAPI is enabled");
            RDEBUG.LOG("Initiating SteamAPI...");
            // Steam is brought up before the managers below; AchievementManager.Init queries Steam
            // for each achievement's unlock state.
            InitSteam();

            StatsManager.Init();
            AchievementManager.Init();
            PawnUnlockersManager.Init();
        }

        public static bool IsInitialized() { return _initalized; }
        #endregion INITIAL_PROCESS

        #region GAME_SESSION
        public static GameSession GetCurrentSession() { return currentSession; }
        /// <summary>
        /// GetWorldIndex and GetPlayer fall back to 0 or null without a session, while GetWorld,
        /// GetCurrentDay and GetRules need a current session.
        /// </summary>
        public static int GetWorldIndex() { if (currentSession == null) return 0; return currentSession.m_worldIndex; }
        public static World GetWorld() { return currentSession.m_world; }
        public static int GetCurrentDay() { return RefugeesGame.GetCurrentSession().m_day; }
        public static Player GetPlayer() { if (currentSession == null) return null; return currentSession.m_player; }
        public static PawnsGroup GetPlayerGroup() { var pp = GetPlayer(); if (pp == null) return null; return (PawnsGroup)pp.pawnsGroup; }

		public static RulesManager GetRules() { return currentSession.m_rules; }

        /// <summary>
        /// Calling SetLastGameState twice does not go back two steps: after NONE, A, B it gives A,
        /// and then A again.
        /// </summary>
        public static void SetGameState(GAME_STATE state) { _lastGameState = _gameState; _gameState = state; }
        public static void SetLastGameState() { _gameState = _lastGameState; }
        public static GAME_STATE GetGameState() { return _gameState; }
        #endregion GAME_SESSION

        #region LOB_UP

        /// <summary>
        /// Tears down everything a session put into the global managers: pending actions, stored
        /// values, entities and triggers. Active triggers get their Deactivate call before
        /// TriggersManager forgets them. After that the current session is cleared and dropped.
        /// </summary>
        public static void Reset()
        {
            ActionsHighway.CancelAll();
            ActionsHighway.ClearAll();
            ValuesStorage.Main.Clear();
            EntityManager.Clear();

            List<Trigger> activeTriggers = TriggersManager.GetAllTriggers();
            foreach (var trigger in activeTriggers)
            {
                if (trigger.active) trigger.Deactivate();
            }

            TriggersManager.Clear();

            if (currentSession != null)
            {
                currentSession.Clear();
                currentSession = null;
            }
        }

        /// <summary>
        /// Starts a new game from the library trigger named start, and quits the application if
        /// that trigger cannot be loaded. NewDay runs only after SetGame has made this the current
        /// session.
        /// </summary>
        public static void SetDefaultGame()
        {
            Reset();

            var session = GameSession.New();

            string triggerDefault = "start";
            var trig = TriggersManager.loadTriggerData_Library(triggerDefault);

            if (trig == null) { RDEBUG.LOG("Coudn't load default trigger! Quitting application!"); Application.Quit(); return; }

            session.m_triggers = new Trigger[] { trig };

            SetGame(session);
            session.NewDay();
        }

        /// <summary>
        /// Installs a session into the global managers and loads its world scene. A saved value
        /// storage replaces the main one; when the session has none, the existing storage is kept.
        /// </summary>
        public static void SetGame(GameSession session)
        {
            if (currentSession != null)
            {
                Reset();
            }

            currentSession = session;

            if (currentSession.m_values != null)
            {
                ValuesStorage.Main = currentSession.m_values;
                ValuesStorageCommands.Init(ValuesStorage.Main);
            }

            if (currentSession.m_items != null)
            {
                EntityManager.AddLoadedInstances(currentSession.m_items);
            }

            if (currentSession.m_pawns != null)
            {
                EntityManager.AddLoadedInstances(currentSession.m_pawns);
                // Loaded pawns skip OnCreated, so their perks are activated here.
                foreach (var pawn in currentSession.m_pawns)
                    foreach (var perk in pawn.perks) perk.Activate(pawn.InstanceID);
            }

            if (currentSession.m_groups != null)
            {
                EntityManager.AddLoadedInstances(currentSession.m_groups);
            }

            if (currentSession.m_triggers != null)
            {
                TriggersManager.AddTriggers(currentSession.m_triggers);

                // Triggers that are neither done nor invoked are refreshed and re-armed. Invoked
                // triggers whose queue count differs from their action count are reinvoked, for
                // example a trigger with 3 actions and a queue of 1.
                foreach (var trig in currentSession.m_triggers)
                {
                    if (!trig.done && !trig.invoked)
                    {
                        trig.RefreshProperties();
                        trig.Activate();
                    }

                    if (trig.invoked && trig.actionsQueue != null && trig.actions.Count != trig.actionsQueue.Count)
                    {
                        trig.Reinvoke();
                    }
                }

            }

            // The managers now hold these objects; SaveGame refills the arrays from the managers
            // at the next save.
            currentSession.m_items = null;
            currentSession.m_pawns = null;
            currentSession.m_groups = null;
            currentSession.m_triggers = null;

            // The scene name comes from the world index, so index 2 loads World_2.
            SceneManager.LoadScene(string.Format("World_{0}", RefugeesGame.GetCurrentSession().m_worldIndex));
        }

        // Check whether it is possible to save a game or not
        public static bool CanSave() { return !IsSaving() && ActionsHighway.IsEmpty(); }
        public static bool SaveFileExist() { return File.Exists(Path.Combine(Application.persistentDataPath, "saves/save.sav")); }

        /// <summary>
        /// Reads and deserializes a session without installing it. Returns false when the file is
        /// missing or any step throws, and logs the exception. If deserializing throws, session may
        /// already hold a partly filled object, so callers go by the return value.
        /// </summary>
        public static bool LoadGameSave(string path, out GameSession session)
        {
            session = null;

            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                // Closed also when Read or OnDeserialize throws, so a broken file does not stay
                // locked against the next save.
                using var fs = File.Open(path, FileMode.Open);

                SMAP map = new SMAP();
                var serializer = new SM_Serializer(map, fs);
                serializer.Read();

                session = new GameSession();
                session.OnDeserialize(map);

                serializer.Close();
                fs.Close();

                return true;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex);
                return false;
            }

        }

        public static bool LoadGame() { return LoadGame(Path.Combine(Application.persistentDataPath, "saves/save.sav")); }
        /// <summary>
        /// Clears the current game first, so on failure the previous session is gone and a new
        /// default game starts in its place; the method then returns false.
        /// </summary>
        public static bool LoadGame(string path)
        {
            Reset();

            GameSession session;
            if (LoadGameSave(path, out session))
            {
                SetGame(session);
                return true;
            }

            // Nearly impossible
            SetDefaultGame();

            return false;
        }

        /// <summary>
        /// Fully loads the file to check it, without touching the current game. A save is valid
        /// only with a world, a player and non-empty groups, pawns and triggers. Since SaveGame
        /// drops done triggers, a save made when all triggers were done fails this check.
        /// </summary>
        public static bool IsSaveFileValid(string path)
        {
            GameSession session;

            if (!LoadGameSave(path, out session))
            {
                return false;
            }

            if (session == null)
            {
                return false;
            }

            bool valid = true;

            if (session.m_world == null)
            {
                valid = false;
            }
            else if (session.m_groups == null || session.m_groups.Length == 0)
            {
                valid = false;
            }
            else if (session.m_pawns == null || session.m_pawns.Length == 0)
            {
                valid = false;
            }
            else if (session.m_player == null)
            {
                valid = false;
            }
            else if (session.m_triggers == null || session.m_triggers.Length == 0)
            {
                valid = false;
            }

            return valid;
        }

        public static bool IsSaveFileValid()
        {
            return IsSaveFileValid(Path.Combine(Application.persistentDataPath, "saves/save.sav"));
        }

        /// <summary>
        /// Init sets this when a save file exists; otherwise something else must set it before
        /// SaveGame will write a first save.
        /// </summary>
        public static bool allowSave = false;

        /// <summary>
        /// Gathers all current items, pawns, groups and triggers from the managers into the
        /// session, then serializes it to the path. IsSaving is true from after the early returns
        /// until the write ends, whether it succeeds or throws.
        /// </summary>
        public static bool SaveGame(GameSession session, string path)
        {
            if (!allowSave)
            {
                return false;
            }

            if (session == null)
            {
                return false;
            }

            _saving = true;

            RDEBUG.LOG("Saving a game at '{0}'", path);
            session.m_values = ValuesStorage.Main;

            List<Item> items = EntityManager.GetAllInstance<Item>();
            List<Pawn> pawns = EntityManager.GetAllInstance<Pawn>();
            List<PawnsGroup> groups = EntityManager.GetAllInstance<PawnsGroup>();

            session.m_items = items.ToArray();
            session.m_pawns = pawns.ToArray();
            session.m_groups = groups.ToArray();

            List<Trigger> triggers = TriggersManager.GetAllTriggers();

            List<Trigger> saved = new List<Trigger>();

            foreach (var trigger in triggers)
            {
                // Done triggers are not saved, so SetGame never restores them.
                if (trigger.done) continue;

                saved.Add(trigger);
            }

            session.m_triggers = saved.ToArray();

            string saveFolderPath = path;
            bool result;
            try
            {
                string saveFolderRootPath = Directory.GetDirectoryRoot(saveFolderPath);

                if (!Directory.Exists(saveFolderRootPath)) Directory.CreateDirectory(saveFolderRootPath);
                var fs = File.Open(saveFolderPath, FileMode.Create);

                SMAP map = FS_Utility.ToMap(session);
                var writer = new SM_Serializer(map, fs);
                writer.Write();

                writer.Close();
                fs.Close();

                result = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false rather than thrown.
                RDEBUG.LOG(string.Format("link: {0}\nmessage: {1}\nsource: {2}", ex.HelpLink, ex.Message, ex.Source));
                result = false;
            }

            _saving = false;
            return result;
        }

        /// <summary>
        /// Uses the path captured in Init, so this overload needs Init to have run.
        /// </summary>
        public static bool SaveGame(GameSession session) { return SaveGame(session, Path.Combine(_persistentDataPath, "saves/save.sav")); }
        public static void SaveCurrentGame() { SaveGame(GetCurrentSession()); }
        public static bool IsSaving() { return _saving; }
        public static void DeleteSave() { File.Delete(Path.Combine(Application.persistentDataPath, "saves/save.sav")); }
        #endregion LOB_UP

        public static void SaveConfig()
        {
            // Writes CONFIG_LOADER.MAIN_CONFIG to the main config file under the data directory.
            ConfigIO.Write(PathExtensions.CombinePathes(PATHES.GetDataPath(), PATHES.MAIN_CONFIG), CONFIG_LOADER.MAIN_CONFIG);
        }
    }
}
