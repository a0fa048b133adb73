/*
 * Tests the trigger engine by writing triggers as SM text with small string builders, reading them
 * into Trigger objects and registering them with TriggersManager. Tests then fire events or invoke
 * the triggers and let frames run through EngineHost.Wait. Order of execution shows in the trace:
 * each Append joins "+text" onto it, so "0+a+b" means a ran before b. s_ids gives every trigger a
 * unique dataID, and NewWorld provides a session with its world scene for the save and location
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FastSerialization;
using Refugees.Common.Events;
using Refugees.Game;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// The scripting core: triggers armed by events, their actions run one at a time on the highway, the flow actions
    /// and the stored values with their query commands. Triggers are SM text, read the way TriggersManager reads them.
    /// Each action that marks progress appends to the stored string "test_trace" (preset to "0"). Each test starts and ends
    /// with the game's Reset (no session, an empty highway).
    /// </summary>
    public class TriggerTests : IDisposable
    {
        const string TRACE = "test_trace";
        /// <summary>
        /// Only ever incremented, never reset, so dataIDs run test_1, test_2 and so on and never
        /// repeat within a run.
        /// </summary>
        static int s_ids;

        public TriggerTests()
        {
            GameFixture.Boot();
            RefugeesGame.Reset();
            // Set after Reset, so every test starts from the trace "0".
            ValuesStorage.Main.SetString(TRACE, "0");
        }

        public void Dispose() { RefugeesGame.Reset(); }

        static string Trace { get { return ValuesStorage.Main.GetString(TRACE); } }

        /// <summary>Raises the event in the world group, then runs frames.</summary>
        static void Fire(string ev)
        {
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EventID.New(ev));
            // A tenth of a second of frames lets the armed trigger's actions run before the caller
            // asserts.
            EngineHost.Wait(0.1f);
        }

        [Fact]
        public void EventArmsTrigger_ItWaitsBranchesLoopsAndSetsValues_ThenStaysDone()
        {
            // Trace of the run: wait 0.5 s; test_n is 0 and 0 < 1, so "first"; the loop adds 1
            // while test_n < 3, leaving 3; then "end".
            Trigger trigger = Add(TriggerText(true, true, Event("test_go"), "",
                T("WaitTimeAction", F("time", 0.5f)),
                T("ConditionAction", L("conditions", Less(Int("m_value1", "test_n"), Int("m_value2", null, 1))),
                    L("trueActions", Append("first")), L("falseActions", Append("again"))),
                T("LoopAction", Child("loopCondition", Less(Int("m_value1", "test_n"), Int("m_value2", null, 3))),
                    M("inloopAction", "SetSIntToSInt", Int("m_a", "test_n"), Int("m_b", "{OPER:test_n,add,1}"))),
                Append("end")));
            trigger.Activate();
            // test_n is never set, and reads as 0.
            Assert.Equal(0, ValuesStorage.Main.GetInt("test_n"));

            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EventID.New("test_go"));
            EngineHost.Wait(0.2f);
            // After 0.2 s the trigger is invoked but still inside its 0.5 s wait, so the trace is
            // unchanged.
            Assert.True(trigger.invoked && Trace == "0");

            EngineHost.Wait(0.5f);
            Assert.Equal("0+first+end", Trace);
            Assert.Equal(3, ValuesStorage.Main.GetInt("test_n"));
            // With deactivate set, a finished trigger is done, inactive, and leaves the highway
            // empty.
            Assert.True(trigger.done && !trigger.active && ActionsHighway.IsEmpty());

            // Firing again after it is done changes nothing.
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EventID.New("test_go"));
            EngineHost.Wait(1f);
            Assert.Equal("0+first+end", Trace);
        }

        [Fact]
        public void FailedConditionKeepsTriggerArmed_AndWithoutDeactivateItReArmsAfterEachRun()
        {
            // deactivate false; the trigger's condition needs test_gate to equal 1.
            Trigger trigger = Add(TriggerText(false, true, Event("test_again"),
                T(CONDITION, S("comparasionType", "equals"), Int("m_value1", null, 1), Int("m_value2", "test_gate")), Append("run")));
            trigger.Activate();

            // test_gate is unset (0), so the condition fails and the trigger stays armed.
            Fire("test_again");
            Assert.Equal("0", Trace);
            Assert.True(trigger.active);

            ValuesStorage.Main.SetInt("test_gate", 1);
            Fire("test_again");
            // Two fires give two runs, since without deactivate the trigger re-arms after each.
            Fire("test_again");
            Assert.Equal("0+run+run", Trace);
            Assert.True(trigger.active && !trigger.done);
        }

        public static IEnumerable<object[]> Branches()
        {
            // Each case pairs one flow action's text with the expected trace; the test adds
            // Append("end") after it.
            yield return Case(T("ActionsSequence", Lt("actions", "HighwayAction", Append("a"), Append("b"))), "0+a+b+end");
            // All conditions must hold by default; one false picks the false branch.
            yield return Case(T("ConditionAction", L("conditions", Const(true), Const(true)), L("trueActions", Append("t")), L("falseActions", Append("f"))), "0+t+end");
            yield return Case(T("ConditionAction", L("conditions", Const(true), Const(false)), L("trueActions", Append("t")), L("falseActions", Append("f"))), "0+f+end");
            // With or set, one true condition is enough.
            yield return Case(T("ConditionAction", B("or", true), L("conditions", Const(false), Const(true)), L("trueActions", Append("t"))), "0+t+end");
            // 2 matches the second switch target and runs "two"; 5 matches none, so only "end"
            // runs.
            yield return Case(Switch(2), "0+two+end");
            yield return Case(Switch(5), "0+end");
            // The action at the index of the true condition runs; with no true condition, none.
            yield return Case(T("SwitchConditionAction", L("conditions", Const(false), Const(true)), L("actions", Append("one"), Append("two"))), "0+two+end");
            yield return Case(T("SwitchConditionAction", L("conditions", Const(false)), L("actions", Append("one"))), "0+end");
            // One sequence holding a and b runs both; an empty list of sequences runs nothing.
            yield return Case(T("RandomActions", Lt("sequences", ACTIONS, T(ACTIONS, Items(Append("a"), Append("b"))))), "0+a+b+end");
            yield return Case(T("RandomActions", Lt("sequences", ACTIONS)), "0+end");
            // A loop whose condition is false from the start never runs its body.
            yield return Case(T("LoopAction", Child("loopCondition", Const(false)), Child("inloopAction", Append("never"))), "0+end");
        }

        [Theory]
        [MemberData(nameof(Branches))]
        public void FlowActionRunsItsBranchThenTheTriggerGoesOn(string action, string trace)
        {
            Trigger trigger = Add(TriggerText(true, true, "", "", action, Append("end")));
            // Invoked directly; the trigger has no events.
            trigger.Invoke();
            EngineHost.Wait(0.1f);
            Assert.Equal(trace, Trace);
            Assert.True(trigger.done);
        }

        [Theory]
        [InlineData(true, "0+queued+t")]
        [InlineData(false, "0+t+queued")]
        public void LockHoldsTheHighway_PushActionsAppendsOtherwiseTheActionGoesNext(bool push, string trace)
        {
            // The lock holds the highway, so the queued action and the trigger's action both wait
            // behind it.
            var lockAction = new LockAction();
            ActionsHighway.PushAction(lockAction);
            ActionsHighway.PushAction(Action(Append("queued")));
            // With push the trigger's action goes after "queued"; without it, it goes next, ahead
            // of "queued".
            Add(TriggerText(true, push, "", "", Append("t"))).Invoke();
            EngineHost.Wait(0.1f);
            Assert.Equal("0", Trace);

            lockAction.Unlock();
            EngineHost.Wait(0.1f);
            Assert.Equal(trace, Trace);

            // A range given to the idle highway starts its first action and queues the rest.
            var ranges = new System.Action<ActionsHighway._HighwayAction[]>[] { a => ActionsHighway.InsertRangeNext(a),
                a => ActionsHighway.InsertRangeNext<ActionsHighway._HighwayAction>(a), a => ActionsHighway.instance.insertRangeNext(a) };
            foreach (var range in ranges)
            {
                var held = new LockAction();
                range(new[] { held, Action(Append("r")) });
                held.Unlock();
                EngineHost.Wait(0.1f);
            }
            Assert.Equal(trace + "+r+r+r", Trace);
        }

        [Fact]
        public void AwaitingActionsWaitForTheirMessage_SetActionToEventLeavesAListener()
        {
            // Group id 1 is the one Event also uses, and Fire notifies WORLD_EVENT_GROUP; the
            // tests expect those to meet.
            string group = M("targetGroup", GROUP, I("id", 1));
            Trigger message = Add(TriggerText(true, true, "", "", T("AwaitMessage", S("targetEvent", "test_msg"), group), Append("msg")));
            Trigger condition = Add(TriggerText(true, true, "", "",
                T("AwaitCondition", M("targetEvent", EVENT, S("name", "test_cond")), group,
                    M("condition", CONDITION, S("comparasionType", "equals"), Int("m_value1", null, 1), Int("m_value2", "test_ok"))),
                Append("cond")));
            Trigger listener = Add(TriggerText(true, true, "", "",
                T("SetActionToEvent", M("eventGroup", GROUP, I("id", 1)), M("eventID", EVENT, S("name", "test_later")), Child("action", Append("later"))),
                Append("set")));

            message.Invoke();
            EngineHost.Wait(0.1f);
            Assert.Equal("0", Trace);
            Fire("test_msg");
            Assert.Equal("0+msg", Trace);

            condition.Invoke();
            EngineHost.Wait(0.1f);
            // An awaiting action does not hold the highway.
            Assert.True(ActionsHighway.IsEmpty());
            Fire("test_cond");
            // The condition is false when the first message comes (test_ok is 0), so the action
            // keeps waiting.
            Assert.Equal("0+msg", Trace);
            ValuesStorage.Main.SetInt("test_ok", 1);
            Fire("test_cond");
            Assert.Equal("0+msg+cond", Trace);

            listener.Invoke();
            EngineHost.Wait(0.1f);
            Assert.Equal("0+msg+cond+set", Trace);
            // Two notifications come before the check, and the trace is expected to gain a single
            // "later".
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EventID.New("test_later"));
            Fire("test_later");
            Assert.Equal("0+msg+cond+set+later", Trace);
        }

        [Fact]
        public void TriggersActionArmsAnother_MessageSystemNotificationFiresIt()
        {
            Trigger other = Add(TriggerText(true, true, Event("test_other"), "", Append("other")));
            // TriggersAction arms the other trigger, then its event is notified; "other" lands
            // before "end".
            Add(TriggerText(true, true, "", "",
                T("TriggersAction", I("actionType", (int)TriggersAction.TriggerActionType.activate),
                    Lt("triggers", STRING, T(STRING, S("m_value", other.dataID)))),
                T("MessageSystemNotification", M("eventGroup", GROUP, I("id", 1)), M("targetEvent", EVENT, S("name", "test_other"))),
                Append("end"))).Invoke();
            EngineHost.Wait(0.1f);
            Assert.Equal("0+other+end", Trace);
            Assert.True(other.done);
        }

        [Fact]
        public void CancelActionsDropsWaitingActions_HighwaySystemActionClearsTheQueue()
        {
            Add(TriggerText(true, true, "", "",
                T("AwaitCondition", M("targetEvent", EVENT, S("name", "test_cancel")), M("targetGroup", GROUP, I("id", 1)), Child("condition", Const(true))),
                Append("cancelled"))).Invoke();
            // CancelActions drops the waiting AwaitCondition, so its event later appends nothing.
            ActionsHighway.PushAction(new CancelActions());
            EngineHost.Wait(0.1f);
            Fire("test_cancel");
            Assert.Equal("0", Trace);

            var lockAction = new LockAction();
            ActionsHighway.PushAction(lockAction);
            // Runs once the lock is released and clears what is queued after it, so "cleared"
            // never runs.
            ActionsHighway.PushAction(new HighwaySystemAction());
            ActionsHighway.PushAction(Action(Append("cleared")));
            lockAction.Unlock();
            EngineHost.Wait(0.1f);
            Assert.Equal("0", Trace);
            Assert.True(ActionsHighway.IsEmpty());
        }

        [Fact]
        public void TriggerReturnStopsTheTrigger_TriggerResetReArmsIt_TheHighwayGoesOn()
        {
            // TriggerReturn stops this trigger before "never", leaves it not done, and lets "next"
            // run.
            Trigger stopped = Add(TriggerText(true, true, "", "", Append("a"), T("TriggerReturn"), Append("never")));
            stopped.Invoke();
            ActionsHighway.PushAction(Action(Append("next")));
            EngineHost.Wait(0.1f);
            Assert.Equal("0+a+next", Trace);
            Assert.False(stopped.done);

            // TriggerReset re-arms after each run: two fires give two "r", and the trigger ends
            // active and not invoked.
            Trigger reset = Add(TriggerText(true, true, Event("test_reset"), "", Append("r"), T("TriggerReset"), Append("never")));
            reset.Activate();
            Fire("test_reset");
            Fire("test_reset");
            Assert.Equal("0+a+next+r+r", Trace);
            Assert.True(reset.active && !reset.invoked && ActionsHighway.IsEmpty());
            // Neither TriggerReturn nor TriggerReset stays in the action list.
            Assert.DoesNotContain(HighwayAction.GetActions(), a => a is TriggerReturn || a is TriggerReset);
        }

        [Fact]
        public void TriggerSavedPartWayResumesAfterLoad_AResetTriggerIsArmedAgain()
        {
            NewWorld();
            Trigger reset = Add(TriggerText(true, true, Event("test_rs"), "", Append("r"), T("TriggerReset")));
            reset.Activate();
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EventID.New("test_rs"));
            // Saved while the 0.5 s wait is still pending; after the load, "b" shows the trigger
            // resumed from there.
            Add(TriggerText(true, true, "", "", T("EnableSaves"), Append("a"), T("WaitTimeAction", F("time", 0.5f)), Append("b"))).Invoke();
            EngineHost.Wait(0.1f);
            Assert.Equal("0+r+a", Trace);

            string path = Path.Combine(GameFixture.PersistentPath, "saves", "test.sav");
            Assert.True(RefugeesGame.SaveGame(RefugeesGame.GetCurrentSession(), path));
            Assert.True(RefugeesGame.LoadGame(path));
            EngineHost.Wait(1f);
            Assert.Equal("0+r+a+b", Trace);

            // The reset trigger is armed again after the load.
            Fire("test_rs");
            Assert.Equal("0+r+a+b+r", Trace);
        }

        [Fact]
        public void RandomLocationQueryFindsATileOfTheWorldMapAtTheDistance()
        {
            NewWorld();
            ValuesStorage.Main.SetIntVector2("test_from", new Refugees.Common.Types.IntVector2(0, 0));
            // The test only expects each coordinate to land between 2 and 3.
            var at = ValuesStorage.Main.GetIntVector2("{RANDOM_LOCATION:test_from,1,3}");
            Assert.True(at.x >= 2 && at.x <= 3 && at.y >= 2 && at.y <= 3, at.ToString());
        }

        // A new session (no start trigger) and its world scene.
        static void NewWorld()
        {
            RefugeesGame.SetGame(Refugees.Game.Entities.GameSession.New());
            EngineHost.Wait(0.1f);
            // Waits up to 100 times 0.1 s for the highway to drain, then presets the trace again
            // after the session's own actions.
            for (int i = 0; i < 100 && !ActionsHighway.IsEmpty(); i++) EngineHost.Wait(0.1f);
            ValuesStorage.Main.SetString(TRACE, "0");
        }

        /// <summary>
        /// 10 sub test_seven (7) is 3; pow, a missing operand and an unknown command each give 0.
        /// </summary>
        [Theory]
        [InlineData("{OPER:10,sub,test_seven}", 3)]
        [InlineData("{OPER:7,pow,2}", 0)]
        [InlineData("{OPER:7}", 0)]
        [InlineData("{NO_SUCH_COMMAND:7}", 0)]
        public void QueryCommandsComputeOrGiveZeroForBadArguments(string key, int expected)
        {
            ValuesStorage.Main.SetInt("test_seven", 7);
            Assert.Equal(expected, ValuesStorage.Main.GetInt(key));
        }

        [Fact]
        public void QueryCommandWithATargetStoresItsResult_EvenInAStorageWithNoIntsYet()
        {
            // A fresh storage with the commands registered; "{target COMMAND:args}" also stores
            // the result under target.
            var storage = new ValuesStorage();
            ValuesStorageCommands.Init(storage);
            Assert.Equal(8, storage.GetInt("{test_cached OPER:7,add,1}"));
            Assert.Equal(8, storage.GetInt("test_cached"));
        }

        [Fact]
        public void QueryCommandWithBadArgumentsGivesEmptyOrThrows()
        {
            // Three copies of "ab" are joined with commas; without a count the result is empty,
            // and division by zero throws.
            Assert.Equal("ab,ab,ab", ValuesStorage.Main.GetString("{COPY_STRING_N_TIMES:ab,3}"));
            Assert.Equal(string.Empty, ValuesStorage.Main.GetString("{COPY_STRING_N_TIMES:ab}"));
            Assert.Throws<DivideByZeroException>(() => ValuesStorage.Main.GetInt("{OPER:7,div,0}"));
        }

        // ---- SM text of triggers and actions ----

        const string CONDITION = "Refugees.Game.Conditions.CompareSIntCondition";
        const string INT = "Refugees.Common.Types.SIntProperty";
        const string STRING = "Refugees.Common.Types.SStringProperty";
        const string GROUP = "Refugees.Common.Events.EventGroup";
        const string EVENT = "Refugees.Common.Events.EventID";
        /// <summary>
        /// The list type name is this prefix plus an element type and ")"; ACTIONS is the list of
        /// HighwayAction.
        /// </summary>
        const string LIST = "FastSerialization.FS_SerializationList+(";
        const string ACTIONS = LIST + "HighwayAction)";

        static string S(string key, string value) { return "#s " + key + " " + value + "\n"; }
        static string I(string key, int value) { return "#i " + key + " " + value + "\n"; }
        static string B(string key, bool value) { return "#b " + key + " " + (value ? 1 : 0) + "\n"; }
        /// <summary>
        /// The float is written in the current culture.
        /// </summary>
        static string F(string key, float value) { return "#f " + key + " " + value.ToString(System.Globalization.CultureInfo.CurrentCulture) + "\n"; }
        // A child map (its type, lines, "#"); an object text (type and lines, for a list item or Child); list items.
        static string M(string key, string type, params string[] lines) { return "#map " + key + " " + type + "\n" + string.Concat(lines) + "#\n"; }
        /// <summary>
        /// The item text already starts with its type and ends with "#", so only "#map key " is
        /// added in front.
        /// </summary>
        static string Child(string key, string item) { return "#map " + key + " " + item; }
        static string T(string type, params string[] lines) { return type + "\n" + string.Concat(lines) + "#\n"; }
        /// <summary>
        /// Names the items item_0, item_1 and so on, in order.
        /// </summary>
        static string Items(params string[] items) { return string.Concat(items.Select((item, i) => Child("item_" + i, item))); }
        /// <summary>A list read by a typed getter (no type name) or, with elementType, through the map's indexer.</summary>
        static string L(string key, params string[] items) { return M(key, "", Items(items)); }
        /// <summary>
        /// Same as L, but the list map carries the typed list name.
        /// </summary>
        static string Lt(string key, string elementType, params string[] items) { return M(key, LIST + elementType + ")", Items(items)); }
        /// <summary>
        /// Without bufferID the literal value is used; with one, the value comes from that storage
        /// key.
        /// </summary>
        static string Int(string key, string bufferID, int value = 0) { return M(key, INT, bufferID == null ? "" : S("bufferID", bufferID), I("value", value)); }
        static string Less(string a, string b) { return T(CONDITION, S("comparasionType", "less"), a, b); }
        /// <summary>
        /// Const(true) compares 0 &lt; 1, Const(false) compares 1 &lt; 0.
        /// </summary>
        static string Const(bool value) { return Less(Int("m_value1", null, value ? 0 : 1), Int("m_value2", null, value ? 1 : 0)); }
        static string Event(string name) { return T("MessageSystemEvent", S("targetEvent", name), M("eventGroup", GROUP, I("id", 1))); }
        /// <summary>An action appending "+text" to the trace, through the JOIN_STRINGS query command.</summary>
        static string Append(string text)
        {
            // Sets the trace to JOIN_STRINGS of "+", the current trace and text, e.g. "0" and "a"
            // give "0+a".
            return T("SetSStringToSString", M("m_a", STRING, S("bufferID", TRACE)), M("m_b", STRING, S("bufferID", "{JOIN_STRINGS:+," + TRACE + "," + text + "}")));
        }
        static string Switch(int value)
        {
            // Targets 1 and 2 pair with the actions "one" and "two" by index.
            return T("SwitchAction", M("switchValue", INT, I("value", value)),
                Lt("switchTargets", "Refugees.Common.Types.SProperty", T(INT, I("value", 1)), T(INT, I("value", 2))),
                Lt("switchActions", "HighwayAction", Append("one"), Append("two")));
        }
        static object[] Case(string action, string trace) { return new object[] { action, trace }; }

        static string TriggerText(bool deactivate, bool push, string events, string conditions, params string[] actions)
        {
            // An empty events or conditions string gives an empty list, not a list of one empty
            // item.
            return S("dataID", "test_" + (++s_ids)) + B("deactivate", deactivate) + B("pushActions", push)
                + L("events", events == "" ? new string[0] : new[] { events })
                + L("conditions", conditions == "" ? new string[0] : new[] { conditions })
                + L("actions", actions);
        }

        /// <summary>Reads the text as TriggersManager.loadTriggerData_Library does and adds the trigger.</summary>
        static Trigger Add(string text)
        {
            var map = new SMAP();
            // The builders end lines with \n; they become \r\n before the text is read.
            using (var flow = new MemoryStream(Encoding.UTF8.GetBytes(text.Replace("\n", "\r\n"))))
            {
                var serializer = new FastSerialization.SM.SM_Serializer(map, flow);
                serializer.Read();
                serializer.Close();
            }
            var trigger = new Trigger();
            trigger.OnDeserialize(map);
            TriggersManager.AddTrigger(trigger);
            return trigger;
        }

        /// <summary>
        /// Builds and registers a one-action trigger, then takes that action, so a test can push it
        /// straight onto the highway.
        /// </summary>
        static HighwayAction Action(string item) { return Add(TriggerText(true, true, "", "", item)).actions[0]; }
    }
}
