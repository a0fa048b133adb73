/*
 * Defines the in-game debug console commands as static DEBUG_COMMAND fields, each built by
 * DEBUG_COMMAND.New from a command word and a handler that receives the remaining words as a
 * string array. Most handlers do not change game state directly: they build game actions and hand
 * them to ActionsHighway, or raise events through MessageSystem so the UI and map react. Several
 * handlers accept either a literal argument or a ValuesStorage key and resolve the key first.
 * InitCommands reads a static field at load time so that the class's static initializer, and with
 * it every DEBUG_COMMAND.New call, runs before any command is typed. SMAPToString turns a
 * serialized entity map into readable text for the entity inspection command.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Refugees.EditorAttributes;
using Refugees.Common;
using Refugees.Common.Events;
using Refugees.Game.Entities;
using Refugees.Common.Types;
using Refugees.Util;

namespace Refugees.Game.Debug
{
    /// <summary>
    /// This text is what the help command prints: HELP gathers every HelpWindowItem attribute
    /// through HelpWindowItemAttribute.LoadAllAttributes and writes each one's key followed by its
    /// text, so new commands only show up in help if they are described here.
    /// </summary>
    [HelpWindowItem("Debug Commands",
@"
COMMANDS

speed_max - sets 16x time scale
speed_normal - sets 1x time scale

quit - quit the game

heal_player - sets health and hunger to max, stress to min

save %name - creates saves file, if name is not set then it will save to default save file

load %name - loads from the save file, if name is not set then it will load from default save file

fast_dialogue true - dialogue's text prints immediatly
fast_dialogue false - dialogue's text prints as usual

trigger %action %name - pass one of the action types as first argument and trigger's name as the second
    activate,
    invoke,
    activate_new,
    invoke_next_new
Action types with new means that trigger will be loaded as new, it's useful for reusable triggers like random_battle

player %command %various_args - 
    set parameter value - sets value for parameter, parameter types - health, hunger, stress, energy (e.g player set health 100)
    move location_value | location_name - moves player to location

triggers - to print all triggers
help - to print this text
")]
    public static class DebugCommands
    {
        /// <summary>
        /// Each command below follows the same pattern: the first string is the word typed in the
        /// console, and the lambda gets the words after it, so the handler's args[0] is the first
        /// argument, not the command name. These two hide and show the fog by switching its whole
        /// GameObject on or off.
        /// </summary>
        public static readonly DEBUG_COMMAND FOG_OFF = DEBUG_COMMAND.New("fog_off", args => { FogOfWar.GetInstance().gameObject.SetActive(false); });
        public static readonly DEBUG_COMMAND FOG_ON = DEBUG_COMMAND.New("fog_on", args => { FogOfWar.GetInstance().gameObject.SetActive(true); });
        /// <summary>
        /// Sets Unity's global time scale, so every scaled timer and animation runs sixteen times
        /// faster until speed_normal puts it back to 1.
        /// </summary>
        public static readonly DEBUG_COMMAND SPEED_MAX = DEBUG_COMMAND.New("speed_max", args => { Time.timeScale = 16f; });
        public static readonly DEBUG_COMMAND SPEED_NORMAL = DEBUG_COMMAND.New("speed_normal", args => { Time.timeScale = 1f; });
        public static readonly DEBUG_COMMAND QUIT = DEBUG_COMMAND.New("quit", args => { Application.Quit(); });
        /// <summary>
        /// Applies 1000 points of health damage to every pawn in the player's group; the amount is
        /// just a large number used to empty health in one call.
        /// </summary>
        public static readonly DEBUG_COMMAND KILL_PLAYER = DEBUG_COMMAND.New("kill_player", args =>
        {
            foreach (Pawn p in RefugeesGame.GetPlayerGroup().pawns)
            {
                p.TakeHealth(new HealthChangeInfo(1000));
            }
        });

        /// <summary>
        /// Uses the same 1000-point amount on every player pawn: health and hunger are added to and
        /// stress is taken away, the opposite direction of kill_player and stress_max.
        /// </summary>
        public static readonly DEBUG_COMMAND HEAL_PLAYER = DEBUG_COMMAND.New("heal_player", args =>
        {
            foreach (Pawn p in RefugeesGame.GetPlayerGroup().pawns)
            {
                p.AddHealth(new HealthChangeInfo(1000));
                p.AddHunger(new HungerChangeInfo(1000));
                p.TakeStress(new StressChangeInfo(1000));
            }
        });
        public static readonly DEBUG_COMMAND STRESS_MAX =
            DEBUG_COMMAND.New("stress_max",
                args =>
                {
                    foreach (Pawn p in RefugeesGame.GetPlayerGroup().pawns)
                    {
                        p.AddStress(new StressChangeInfo(1000));
                    }
                });

        /// <summary>
        /// Ends the game through the game-over rule, the same rule the normal game uses, so its end
        /// handling runs as it would in play.
        /// </summary>
        public static readonly DEBUG_COMMAND GAME_OVER = DEBUG_COMMAND.New("gameover", args => {  RefugeesGame.GetRules().GetRule<GameOverRule>().End(); });
        /// <summary>
        /// With no argument a default SaveGameAction is queued; with one, args[0] becomes its
        /// saveName. Any extra words are ignored, and the save itself happens when the queue runs
        /// the action.
        /// </summary>
        public static readonly DEBUG_COMMAND SAVE = DEBUG_COMMAND.New("save", args => {
            if (args == null || args.Length == 0)
            {
                ActionsHighway.PushAction(new SaveGameAction());
            } else
            {
                string saveName = args[0];
                ActionsHighway.PushAction(new SaveGameAction() { saveName = saveName });
            }
        });
        public static readonly DEBUG_COMMAND LOAD = DEBUG_COMMAND.New("load", args => {
            // Loading by name builds the path itself: "load slot1" reads
            // persistentDataPath/saves/slot1.sav. With no argument, the parameterless LoadGame
            // overload chooses the file.
            if (args == null || args.Length == 0)
            {
                RefugeesGame.LoadGame();
            } else
            {
                string saveName = args[0];
                RefugeesGame.LoadGame(System.IO.Path.Combine(Application.persistentDataPath, "saves/" + saveName + ".sav"));
            }
        });

        /// <summary>
        /// "fast_dialogue true" or "fast_dialogue false": the console looks up the first word, the
        /// argument sets the key.
        /// </summary>
        public static readonly DEBUG_COMMAND FAST_DIALOGUE = DEBUG_COMMAND.New("fast_dialogue", args => { DEBUG_KEYS.SET_KEY("fast_dialogue", args != null && args[0] == "true"); });

        /// <summary>
        /// Shortcut for "trigger invoke_new rand_battle", except that this one is appended with
        /// PushAction while the trigger command uses InsertNext.
        /// </summary>
        public static readonly DEBUG_COMMAND RAND_BATTLE = DEBUG_COMMAND.New("rand_battle", args => { ActionsHighway.PushAction(new TriggersAction(TriggersAction.TriggerActionType.invoke_new, (SStringProperty)"rand_battle")); });
        /// <summary>
        /// ClearAll is wrapped in a PushVoidAction, so the clearing runs when the queue reaches it
        /// instead of immediately.
        /// </summary>
        public static readonly DEBUG_COMMAND CLEAR_ACTIONS = DEBUG_COMMAND.New("clear_actions", args => { ActionsHighway.PushAction(new PushVoidAction(ActionsHighway.ClearAll)); });
        /// <summary>
        /// The null check covers an empty queue, when there is no current action to mark as done.
        /// </summary>
        public static readonly DEBUG_COMMAND DONE_CURRENT_ACTION = DEBUG_COMMAND.New("done_current_action", args => { var current = ActionsHighway.GetCurrent(); if (current != null) current.Done(); });


        public static readonly DEBUG_COMMAND FAST_START = DEBUG_COMMAND.New("fast_start", args => 
        {
            // Looks up the trigger named fast_start and invokes it right away, without going
            // through the action queue.
            TriggersManager.GetTrigger("fast_start").Invoke();
        });

        /// <summary>
        /// Expects "trigger &lt;action&gt; &lt;name&gt;". Fewer than two arguments returns
        /// silently. A trigger name that TriggersManager does not know is reported and dropped
        /// before the action word is even read.
        /// </summary>
        public static readonly DEBUG_COMMAND TRIGGER_ACTION = DEBUG_COMMAND.New("trigger", args => 
        {
            if (args == null || args.Length < 2)
                return;
            var actionType = args[0];
            var triggerName = args[1];
            if (!TriggersManager.FileExist(triggerName))
            {
                RDEBUG.LOG("Trigger '{0}' doesn't exist!", triggerName);
                return;
            }
            // The activate value is only a starting value for the compiler; every valid word
            // assigns a type in the switch, and an unknown word logs and returns before anything
            // is queued.
            TriggersAction.TriggerActionType type = TriggersAction.TriggerActionType.activate;
            switch (actionType)
            {
                case "activate":
                    type = TriggersAction.TriggerActionType.activate;
                    break;
                case "invoke":
                    type = TriggersAction.TriggerActionType.invoke;
                    break;
                case "activate_new":
                    type = TriggersAction.TriggerActionType.activate_new;
                    break;
                case "invoke_new":
                    type = TriggersAction.TriggerActionType.invoke_new;
                    break;
                case "invoke_next_new":
                    type = TriggersAction.TriggerActionType.invoke_next_new;
                    break;
                default:
                    RDEBUG.LOG("TRIGGER_ACTION Error : Unknwon command {0}", actionType);
                    return;
            }
            TriggersAction triggersAction = new TriggersAction(type, (SStringProperty)triggerName);
            // InsertNext is used here where most commands use PushAction, so the trigger action is
            // placed next in the queue.
            ActionsHighway.InsertNext(triggersAction);
        });

        /// <summary>
        /// Dispatches on args[0]: move, set, fow or remove_pawn. Any other sub-command word does
        /// nothing.
        /// </summary>
        public static readonly DEBUG_COMMAND PLAYER_COMMAND =
            DEBUG_COMMAND.New("player",
            (string[] args) =>
            {
                string command = args[0];
                if (command == "move")
                {
                    string locString = args[1];
                    // Any letter in the argument makes it a ValuesStorage key; otherwise the text
                    // goes to IntVector2.Parse. For example "TOWN_A" is looked up as a key, while
                    // an argument with only digits and separators is parsed as coordinates.
                    bool isValue = false;
                    for (int i = 0; i < locString.Length; i++)
                    {
                        if (char.IsLetter(locString[i]))
                        {
                            isValue = true;
                            break;
                        }
                    }
                    IntVector2 location;
                    if (isValue)
                        location = ValuesStorage.Main.GetIntVector2(locString);
                    else location = IntVector2.Parse(locString);
                    // A zero result ends the command, so a key that resolves to zero, or
                    // coordinates of zero, never moves the group.
                    if (location == IntVector2.zero) return;


      
                     var map = Map.GetInstance();
                    // Four actions are pushed in this order: move the player group instantly,
                    // raise a world MAP_UPDATE event, lerp the camera to the new cell, then clear
                    // fog with radius 2 around it.
                    MovePawnsGroupInstant move = new MovePawnsGroupInstant((SStringProperty)RefugeesGame.GetPlayerGroup().InstanceID, (SIntVector2)location);
                    ActionsHighway.PushAction(move);
                    ActionsHighway.PushAction(new MessageSystemNotification(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE));
                    ActionsHighway.PushAction(new CameraAction(CameraAction.CameraActionType.moveCameraLerped, 1f, 1f, location));
                    ActionsHighway.PushAction(new FogOfWarAction(FogOfWarAction.FogOfWarActions.clearFog, location, 2));
                } else
                if (command == "set")
                {
                    string parameterType = args[1];
                    string value = args[2];
                    switch (parameterType)
                    {
                        case "health":
                            // int.Parse throws on text that is not a whole number, so "player set
                            // health full" stops with an exception and leaves every pawn
                            // unchanged.
                            int healthValue = int.Parse(value);
                            foreach (var p in RefugeesGame.GetPlayerGroup().pawns)
                            {
                                p.GetValue().health.value = healthValue;
                            }
                            break;
                        case "energy":
                            int energyValue = int.Parse(value);
                            RefugeesGame.GetPlayerGroup().energy.value = energyValue;
                            break;
                        case "stress":
                            int stessValue = int.Parse(value);
                            foreach (var p in RefugeesGame.GetPlayerGroup().pawns)
                            {
                                p.GetValue().stress.value = stessValue;
                            }
                            break;
                        case "hunger":
                            int hungerValue = int.Parse(value);
                            foreach (var p in RefugeesGame.GetPlayerGroup().pawns)
                            {
                                p.GetValue().hunger.value = hungerValue;
                            }
                            break;
                        case "currency":
                            int currencyValue = int.Parse(value);
                            RefugeesGame.GetPlayerGroup().currency.value = currencyValue;
                            break;
                    }
                } else if (command == "fow")
                {
                    int size;
                    // The radius can be a number or a ValuesStorage key holding an int, so "player
                    // fow 5" clears radius 5 and "player fow SIGHT" uses the stored value.
                    if (!int.TryParse(args[1], out size))
                        size = ValuesStorage.Main.GetInt(args[1]);
                    PawnsGroup group = RefugeesGame.GetPlayerGroup();
                    if (group == null)
                        return;
                    FogOfWar fog = FogOfWar.GetInstance();
                    if (fog == null)
                        return;
                    // The fog is cleared around the group's current world cell, and UpdateView is
                    // then called on the fog instance after ClearView.
                    fog.ClearView((IntVector2)group.woldLocation, size);
                    fog.UpdateView();
                }else if (command == "remove_pawn")
                {
                    int pawnIndex;
                    // The pawn index is resolved the same way as the fog radius: a literal int
                    // first, then a ValuesStorage key.
                    if (!int.TryParse(args[1], out pawnIndex))
                        pawnIndex = ValuesStorage.Main.GetInt(args[1]);
                    PawnsGroup group = RefugeesGame.GetPlayerGroup();
                    if (group == null)
                        return;
                    group.RemovePawn(pawnIndex);
                    // After removing the pawn, the UI refresh and map update events are raised so
                    // views that show the group are redrawn.
                    MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
                    MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.MAP_UPDATE);
                }
            });

        /// <summary>
        /// "notify &lt;group&gt; &lt;event&gt;": the group must be an integer id for EventGroup,
        /// and the event text goes through EventID.New. The notification is sent at once, not
        /// queued.
        /// </summary>
        public static readonly DEBUG_COMMAND NOTIFICATION_ACTION = DEBUG_COMMAND.New("notify", (args) =>
        {
            string groupString = args[0];
            string eventString = args[1];
            EventGroup group = new EventGroup(int.Parse(groupString));
            EventID id = EventID.New(eventString);
            MessageSystem.Notify(group, id);
        });

        public static readonly DEBUG_COMMAND SHOW_ALL_TRIGGERS = DEBUG_COMMAND.New("show_triggers", args =>
        {
            // The string starts as null, and C# treats a null operand as empty when concatenating,
            // so each trigger's dataID is added on its own line. With no triggers, str stays null
            // when it is passed to the notification.
            string str = null;
            List<Trigger> triggers =  TriggersManager.GetAllTriggers();
            foreach (var v in triggers)
                str += v.dataID + "\n";

            // The list is shown through a queued NotificationAction titled Triggers with a
            // Continue button, so it appears when the queue reaches it.
            NotificationAction action = new NotificationAction("Triggers", str, "Continue");
            ActionsHighway.PushAction(action);
        });

        public static readonly DEBUG_COMMAND HELP = DEBUG_COMMAND.New("help",args => 
        {
            // Attributes are reloaded on every call before the help text is built from the full
            // collection.
            HelpWindowItemAttribute.LoadAllAttributes();
            var sb = new StringBuilder();
            foreach (var h in HelpWindowItemAttribute.AllAttributes)
            {
                sb.AppendLine(h.Key);
                sb.AppendLine();
                foreach (var w in h.Value)
                {
                    sb.AppendLine(w.Text);
                }
            }

            var str = sb.ToString();

            // "help box" shows the text in a notification window. Any other argument matches no
            // case and shows nothing, and with no argument the text goes to the debug log.
            if (args != null && args.Length > 0)
            {
                string cmd = args[0];
                switch (cmd)
                {
                    case "box":
                        UINotificationWindow.InitNotification(str, "Help", "Ok", null);
                        break;
                }
            } else
            {
                RDEBUG.LOG("{0}", str);
            }
        });

        public static readonly DEBUG_COMMAND TRIGGERS = DEBUG_COMMAND.New("triggers", args =>
        {
            // Lists the names of every text asset under the TriggersLib resources folder and skips
            // null entries. This can differ from show_triggers, which lists the triggers
            // TriggersManager has loaded.
            var triggers = ResourcesLibrary.LoadAllTexts("TriggersLib");
            StringBuilder triggersListStr = new StringBuilder();
            foreach (var v in triggers)
            {
                if (v == null)
                    continue;
                triggersListStr.AppendLine(v.name);
            }

            var str = triggersListStr.ToString();

            // Output works as in help: "box" opens a window, another argument shows nothing, and
            // no argument writes to the log.
            if (args != null && args.Length > 0)
            {
                string cmd = args[0];
                switch (cmd)
                {
                    case "box":
                        UINotificationWindow.InitNotification(str, "Triggers", "Ok", null); 
                        break;
                }
            }
            else
            {
                RDEBUG.LOG(str);
            }
        });


        /// <summary>
        /// Only "loc refresh" does anything: it rereads the current language's XML file from the
        /// localization folder. For a current id of en that is en.xml in that folder.
        /// </summary>
        public static readonly DEBUG_COMMAND LOCALIZATION = DEBUG_COMMAND.New("loc", args => 
        {
            if (args == null || args.Length == 0)
                return;
            string cmd = args[0];
            switch (cmd)
            {
                case "refresh":
                    {
                        var path = PATHES.GetLocalizationDirPath();
                        LocalizationData data;
                        // The new data is applied only if the file loads. On failure the loader's
                        // error goes to the debug console and the current localization stays
                        // active.
                        if (LocalizationDataUtil.LoadFile(System.IO.Path.Combine(path, LocalizationManager.GetCurrent().id + ".xml"), out data))
                        {
                            LocalizationManager.SetLocalization(data);
                        }
                        else
                        {
                            DebugConsole.Log(LocalizationDataUtil.GetError());
                        }
                    }
                    break;
            }
        });

        /// <summary>
        /// Hands player control to a random valid world group other than the current one. At least
        /// two groups are needed, because with one group or none the reroll loop below might never
        /// find a different group.
        /// </summary>
        public static readonly DEBUG_COMMAND _FUN_TO_RANDOM_GROUP = DEBUG_COMMAND.New("fun_random_group", args => 
        {
            var groups = PawnsGroupUtility.GetValidForWorld(EntityManager.GetAllInstance<PawnsGroup>());
            if (groups.Count <= 1)
                return;
            PawnsGroup group;
            // The loop draws again until the pick is not the player's group; with two or more
            // groups, each draw has a chance of landing on another group.
            do
            {
                group = groups.GetRandom();
            } while (group == RefugeesGame.GetPlayerGroup());
            // SetPlayerAction is invoked directly instead of queued, so control changes before the
            // command returns.
            SetPlayerAction action = new SetPlayerAction() { instanceID = (SStringProperty)group.InstanceID };
            action.Invoke();
        });

        /// <summary>
        /// "task add &lt;id&gt; &lt;text&gt;" queues a new task with a magenta color (1,0,1,1) that
        /// cannot be interacted with. "task remove &lt;id&gt;" queues its removal. Missing
        /// arguments return silently.
        /// </summary>
        public static readonly DEBUG_COMMAND TASK_COMMAND = DEBUG_COMMAND.New("task", args =>
        {
            if (args == null || args.Length == 0)
                return;
            string cmd = args[0];
            if (cmd == "add")
            {
                if (args.Length < 3)
                    return;
                string taskID = args[1];
                string taskName = args[2];
                AddGameTask action = new AddGameTask();
                action.task = new GameTask();
                action.task.color = new Color(1, 0, 1, 1);
                action.task.id = taskID;
                action.task.interactable = false;
                action.task.text = new LText(false, taskName);
                ActionsHighway.PushAction(action);
            } else
            if (cmd == "remove")
            {
                if (args.Length < 2)
                    return;
                string taskID = args[1];
                ActionsHighway.PushAction(new RemoveGameTask() { taskID = (SStringProperty)taskID });
            }
        });

        /// <summary>
        /// "vs set|get int|string &lt;key&gt; [value]" reads and writes the main ValuesStorage.
        /// Fewer than two words return, and any unknown sub-command or type word matches no case
        /// and does nothing.
        /// </summary>
        public static readonly DEBUG_COMMAND VALUES_STORAGE_CMD = DEBUG_COMMAND.New("vs", _args =>
        {
            if (_args == null || _args.Length < 2)
                return;
            string cmd = _args[0];
            string type = _args[1];
            switch (cmd)
            {
                case "set":
                    switch (type)
                    {
                        case "int":
                            string key = _args[2];
                            string value = _args[3];
                            // int.Parse throws on text that is not a whole number, so the store is
                            // left unchanged in that case.
                            int valueInt = int.Parse(value);
                            ValuesStorage.Main.SetInt(key, valueInt);
                            break;
                        case "string":
                            string keyStr = _args[2];
                            // The value word is first tried as a key: "vs set string A B" copies
                            // whatever is stored under B into A if that is non-empty, and
                            // otherwise stores the literal text B.
                            string valueStr = ValuesStorage.Main.GetString(_args[3]);
                            if (string.IsNullOrEmpty(valueStr))
                                valueStr = _args[3];
                            ValuesStorage.Main.SetString(keyStr, valueStr);
                            break;
                    }
                    break;
                case "get":
                    switch (type)
                    {
                        case "int":
                            string key = _args[2];
                            DebugConsole.Print("{0} : {1}", key, ValuesStorage.Main.GetInt(key));
                            break;
                        case "string":
                            string keyStr = _args[2];
                            DebugConsole.Print("{0} : {1}", keyStr, ValuesStorage.Main.GetString(keyStr));
                            break;
                    }
                    break;
            }

        });

        /// <summary>
        /// The number argument goes into skipDaysCount of a forced rest that hides the player
        /// controls. When TryParse fails, hours is set to 0 and that 0 is what gets queued.
        /// </summary>
        public static readonly DEBUG_COMMAND PAST_TIME = DEBUG_COMMAND.New("past_time", args => {
            if (args == null || args.Length == 0)
            {
                DebugConsole.Print("command \"item\": wrong args");
                return;
            }
            int hours;
            int.TryParse(args[0], out hours);
            PlayerSetRestMode setRest = new PlayerSetRestMode();
            setRest.forceSkipDays = true;
            setRest.skipDaysCount = new SIntProperty();
            setRest.skipDaysCount.Value = hours;
            setRest.hideControll = true;
            ActionsHighway.PushAction(setRest);
        });

        /// <summary>
        /// "item add &lt;group&gt; &lt;item&gt;" creates an item and puts it in a group's
        /// inventory. "item info &lt;item&gt;" prints details for a temporary item. Each id
        /// argument is first tried as a ValuesStorage key holding the id, with the raw text as
        /// fallback.
        /// </summary>
        public static readonly DEBUG_COMMAND ITEM_COMMANDS = DEBUG_COMMAND.New("item", args =>
        {
            if (args == null || args.Length == 0)
            {
                DebugConsole.Print("command \"item\": wrong args");
                return;
            }
            string action = args[0];
            switch (action)
            {
                case "add":
                    if (args.Length < 3)
                    {
                        DebugConsole.Print("command \"item\": wrong args (%action %group_id %item_id)");
                        return;
                    }
                    PawnsGroup group = null;
                    string groupID = ValuesStorage.Main.GetString(args[1]);
                    if (string.IsNullOrEmpty(groupID) && !string.IsNullOrEmpty(args[2]))
                        groupID = args[1];
                    group = EntityManager.GetInstance<PawnsGroup>(groupID);
                    if (group == null)
                    {
                        DebugConsole.Print("command \"item\": couldn't find a group {0}", groupID);
                        return;
                    }
                    Item item = null;
                    string itemID = ValuesStorage.Main.GetString(args[2]);
                    if (string.IsNullOrEmpty(itemID) && !string.IsNullOrEmpty(args[2]))
                        itemID = args[2];
                    // Instantiate creates a new item instance from the id, so each "item add"
                    // makes a separate item, not a reference to an existing one.
                    item = EntityManager.Instantiate<Item>(itemID);
                    if (item == null)
                    {
                        DebugConsole.Print("command \"item\": couldn't find an item {0}", itemID);
                        return;
                    }
                    group.inventory.AddItem(item);
                    // The new item's instance id is stored under PLAYER_LAST_ADDED_ITEM, and the
                    // add-item event is raised, after the item is in the inventory.
                    ValuesStorage.Main.SetString("PLAYER_LAST_ADDED_ITEM", item.InstanceID);
                    MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.PLAYER_ADD_ITEM);
                    break;
                case "info":
                    if (args.Length < 2)
                    {
                        DebugConsole.Print("command \"item\": wrong args (%action %item_id)");
                        return;
                    }
                    item = null;
                    itemID = ValuesStorage.Main.GetString(args[1]);
                    if (string.IsNullOrEmpty(itemID) && !string.IsNullOrEmpty(args[1]))
                        itemID = args[1];
                    if (string.IsNullOrEmpty(itemID))
                    {
                        DebugConsole.Print("command \"item\": item_id is empty or null!!!");
                        return;
                    }
                    // The item made here only serves to read its description. It is deleted right
                    // after printing, so inspection does not leave extra instances behind.
                    item = EntityManager.Instantiate<Item>(itemID);
                    if (item == null)
                    {
                        DebugConsole.Print("command \"item\": couldn't find an item {0}", itemID);
                        return;
                    }
                    var str = item.GetInfo();
                    DebugConsole.Print(str);
                    EntityManager.DeleteInstance(item);
                    break;
                default:
                    DebugConsole.Print("command \"item\": wrong action - \"{0}\"", action);
                    break;
            }
        });

        /// <summary>
        /// "entity info &lt;pawn|item|group&gt; &lt;id&gt;" prints an entity's serialized fields.
        /// The id is resolved through ValuesStorage first, like the item commands.
        /// </summary>
        public static readonly DEBUG_COMMAND ENITY_COMMANDS = DEBUG_COMMAND.New("entity", args => 
        {
            if (args == null || args.Length == 0)
            {
                DebugConsole.Print("command \"entity\": not enough arguments!");
                return;
            }
            var action = args[0];
            switch (action)
            {
                case "info":
                    if (args.Length < 3)
                    {
                        DebugConsole.Print("command \"entity\": not enough arguments!");
                        return;
                    }
                    var type = args[1];
                    var instanceID = ValuesStorage.Main.GetString(args[2]);
                    if (string.IsNullOrEmpty(instanceID) && !string.IsNullOrEmpty(args[2]))
                        instanceID = args[2];
                    if (string.IsNullOrEmpty(instanceID))
                    {
                        DebugConsole.Print("command \"entity\": entity_id is not valid - \"{0}\"", instanceID);
                        return;
                    }
                    // Existence is checked once and decides both steps: a live instance is fetched
                    // and left alone, while an id with no live instance is instantiated for
                    // printing and deleted afterwards.
                    bool instanceExist = EntityManager.InstanceExist(instanceID);
                    Refugees.Entities.Entity entity = null;
                    switch (type)
                    {
                        case "pawn":
                            entity = instanceExist ? 
                                (Refugees.Entities.Entity)EntityManager.GetInstance<Pawn>(instanceID) : 
                                (Refugees.Entities.Entity)EntityManager.Instantiate<Pawn>(instanceID);
                            break;
                        case "item":
                            entity = instanceExist ?
                                (Refugees.Entities.Entity)EntityManager.GetInstance<Item>(instanceID) :
                                (Refugees.Entities.Entity)EntityManager.Instantiate<Item>(instanceID);
                            break;
                        case "group":
                            entity = instanceExist ?
                                 (Refugees.Entities.Entity)EntityManager.GetInstance<PawnsGroup>(instanceID) :
                                 (Refugees.Entities.Entity)EntityManager.Instantiate<PawnsGroup>(instanceID);
                            break;
                    }
                    // An unknown type word leaves entity null and ends up here, just like an id
                    // that could not be found.
                    if (entity == null)
                    {
                        DebugConsole.Print("Coudn't find entity {0}", instanceID);
                        return;
                    }
                    FastSerialization.SMAP map = new FastSerialization.SMAP();
                    // Serializing into a fresh SMAP uses the entity's own save routine, so the
                    // printout shows the fields the entity writes when saved.
                    entity.OnSerialize(map);
                    DebugConsole.Print(SMAPToString(map));
                    if (!instanceExist)
                        EntityManager.DeleteInstance(entity);
                    break;
            }
        });

        public static DEBUG_COMMAND UNLOCK_PAWN = DEBUG_COMMAND.New("unlock_pawn", args => 
        {
            // The first argument is passed as the pawn id to PawnUnlockersManager.UnlockPawn.
            var pawnID = args[0];
            PawnUnlockersManager.UnlockPawn(pawnID);
        });

        /// <summary>
        /// RuntimeInitializeOnLoadMethod makes Unity call this at startup. Reading a static field
        /// forces the class's static initializer, so every DEBUG_COMMAND.New call above runs at
        /// load instead of waiting for the first use of the class.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        static void InitCommands()
        {
            FOG_OFF.Equals(FOG_ON);
        }

        /// <summary>
        /// Writes the map name, then one "key value" line per int, float, bool and string entry,
        /// always in that order. Each nested map follows under a "Sub:" header, rendered by a
        /// recursive call.
        /// </summary>
        static string SMAPToString(FastSerialization.SMAP map)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Info: \"{0}\"\n", map.name);
            foreach(var v in map.Ints.GetRaw())
            {
                sb.AppendFormat("{0} {1}\n", v.Key, v.Value);
            }
            foreach (var v in map.Floats.GetRaw())
            {
                sb.AppendFormat("{0} {1}\n", v.Key, v.Value);
            }
            foreach (var v in map.Bools.GetRaw())
            {
                sb.AppendFormat("{0} {1}\n", v.Key, v.Value);
            }
            foreach (var v in map.Strings.GetRaw())
            {
                sb.AppendFormat("{0} {1}\n", v.Key, v.Value);
            }
            foreach (var v in map.Objects.GetRaw())
            {
                sb.AppendFormat("Sub: \"{0}\"\n", v.Key);
                // A null nested map prints as "null" after its header, so the entry still appears
                // in the output.
                if (v.Value == null)
                    sb.AppendLine("null");
                else
                {
                    
                    // The recursion goes as deep as the nesting of the serialized data, and each
                    // nested map brings its own "Info:" header line.
                    var name = SMAPToString(v.Value);
                    if (string.IsNullOrEmpty(name))
                        continue;
                    sb.Append(name);
                }
            }
            return sb.ToString();
        }

    }
}
