/*
 * Dialogue and UI actions are run either through a Trigger built in code by Run or through the
 * trigger library by console command. Time is advanced with EngineHost.Wait, and the test then
 * inspects the windows found in the scene. The constructor clears leftover notices, waits for
 * ActionsHighway to empty and turns FAST_DIALOGUES off, so every test starts idle and texts appear
 * at their timed pace. That pace is what the waits measure against. The Dialogue helper links each
 * answer to a notice carrying that answer's own text, so the notice shows which answer ran.
 */
using System.Linq;
using Refugees.Common.Types;
using Refugees.Dialogue;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.UI;
using Refugees.Host;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// Dialogue with answers, notices, popups, news, slide shows, faded texts, hover hints, game tasks and the choice of a new group, driven through the game's
    /// own actions and views (keys and clicks go through the engine host).
    /// </summary>
    [FromMainMenu]
    public class DialogueTests
    {
        public DialogueTests()
        {
            // xUnit builds a new instance for each test, so this cleanup runs before every test.
            GameFixture.Boot();
            // notices left open elsewhere (a pawn unlock) are confirmed first
            for (int i = 0; i < 10 && Notification() != null; i++) { EngineHost.PressKey(KeyCode.Return); EngineHost.Wait(0.1f); }
            // The wait is capped at 100 steps of 0.1 s, which is 10 s, for queued actions to
            // finish.
            for (int i = 0; i < 100 && !ActionsHighway.IsEmpty(); i++) EngineHost.Wait(0.1f);
            // With fast dialogues on, lines would not appear at the times the asserts expect.
            DEBUG_KEYS.SET_KEY(UIDiualogueWindow.FAST_DIALOGUES, false);
        }

        static Trigger Run(params HighwayAction[] actions)
        {
            var trigger = new Trigger { dataID = "dialogue_test", deactivate = true, pushActions = true };
            trigger.actions.AddRange(actions);
            trigger.Invoke();
            // The trigger is returned so that tests can read its done flag.
            return trigger;
        }

        static SetupDialogue Dialogue(string text, params string[] answers)
        {
            var graph = new DialogueGraph { Text = new LText(false, text), answers = answers.Select(a => new LText(false, a)).ToArray() };
            // The outputs array follows the answers by index, so answer i runs Notice(answers[i]).
            return new SetupDialogue { dialogue = graph, outputs = answers.Select(a => new HighwayAction[] { Notice(a) }).ToArray() };
        }

        static NotificationAction Notice(string message)
        {
            return new NotificationAction(new LText(false, "title"), new LText(false, message), new LText(false, "OK"));
        }

        static ShowNews News(string text)
        {
            return new ShowNews { sprite = new SSpriteProperty(new SSPrite("Sprites/Common/dalvetra_01")), text = new LText(false, text) };
        }

        static string[] Lines()
        {
            // This gathers the text of every UIDialogueLine under the window's content, in child
            // order.
            return UIDiualogueWindow.instance.content.GetComponentsInChildren<UIDialogueLine>().Select(l => l.text).ToArray();
        }

        static UINotificationWindow Notification()
        {
            // This returns null when no notification window exists.
            return Object.FindObjectOfType<UINotificationWindow>();
        }

        [Fact]
        public void Dialogue_ShowsTextAndAnswers_ATypedAnswerRunsItsActions()
        {
            Trigger trigger = Run(Dialogue("Who goes?", "Me.", "You."), new CloseDialogue());
            EngineHost.Wait(0.5f);
            // At 0.5 s only the question is shown.
            Assert.Equal(new[] { "Who goes?" }, Lines());
            EngineHost.Wait(3f);
            // By 3.5 s in total the answers have followed, in their given order.
            Assert.Equal(new[] { "Who goes?", "Me.", "You." }, Lines());

            // Alpha2 picks the second answer, so its notice reads "You.".
            EngineHost.PressKey(KeyCode.Alpha2);
            EngineHost.Wait(0.2f);
            Assert.Equal("You.", Notification().messageText.text);
            // The trigger stays running while its notice waits for confirmation.
            Assert.False(trigger.done);
            EngineHost.PressKey(KeyCode.Return);
            EngineHost.Wait(0.2f);
            Assert.True(trigger.done);
            // Confirming the notice lets CloseDialogue run, which removes the window.
            Assert.Null(UIDiualogueWindow.instance);
        }

        [Fact]
        public void QuestPoint_TheFirstAnswerTakesTheQuest_WithItsTaskAndExperience()
        {
            PawnsGroup group = GameFixture.StartGame();
            int xp = group.expirience;
            Program.Play("trigger invoke_new quest_point");
            // The test waits up to 20 s for the dialogue to show three lines before it answers.
            GameFixture.WaitUntil(() => UIDiualogueWindow.instance != null && Lines().Length == 3, 20f);
            // Alpha1 picks the first answer, which is the one that takes the quest.
            Program.Play("@key Alpha1");
            GameFixture.WaitUntil(ActionsHighway.IsEmpty, 5f);

            Assert.True(ValuesStorage.Main.GetBool("on_quest"));
            Assert.Contains("Find the lost dog", Object.FindObjectOfType<PlayerHUD>().taskManager.text.text);
            // Taking the quest is expected to add exactly 10 experience.
            Assert.Equal(xp + 10, group.expirience);
            Assert.Null(UIDiualogueWindow.instance);
        }

        [Fact]
        public void DialogueCodes_DelayWaits_StoredStringsAndItemsAreListed()
        {
            ValuesStorage.Main.SetStringsArray("test_names", new[] { "Ann", "Bob" });
            ValuesStorage.Main.SetStringsArray("test_items", new[] { "meat" });
            // The trailing 3-second wait keeps the trigger running while the codes are checked.
            Run(Dialogue("Go[delay=1] with [stored_string_arr=test_names] and [items=test_items]"), new WaitTimeAction(3f), new CloseDialogue());
            EngineHost.Wait(0.5f);
            // At 0.5 s only the text before [delay=1] is shown.
            Assert.Equal(new[] { "Go" }, Lines());
            EngineHost.Wait(2f);
            // After the delay the rest appears on the same line: the stored strings are joined
            // with ", " and the item id meat is shown as "Meat".
            Assert.Equal(new[] { "Go with Ann, Bob and Meat" }, Lines());
        }

        [Fact]
        public void Notice_WaitsForItsConfirm()
        {
            Trigger trigger = Run(Notice("Wait"));
            EngineHost.Wait(1f);
            Assert.Equal("Wait", Notification().messageText.text);
            Assert.False(trigger.done);
            EngineHost.PressKey(KeyCode.Return);
            EngineHost.Wait(0.2f);
            Assert.True(trigger.done);
            Assert.Null(Notification());
        }

        [Fact]
        public void TimedPopup_HidesByItself()
        {
            // This is a TIMED popup that hides itself 1 s after it shows.
            Run(new UIPopupAction { notification = new PopupNotification { title = new LText(false, "Rain"), message = new LText(false, "It rains"),
                autoHide = true, autoHideTime = 1f, popupType = PopupNotification.POPUP_TYPE.TIMED } });
            EngineHost.Wait(0.5f);
            UIPopupBehaviour popup = UINotificationService.GetUIPopup(PopupNotification.POPUP_TYPE.TIMED);
            // At 0.5 s the popup is still up.
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("It rains", popup.messageText.text);
            EngineHost.Wait(2f);
            // At 2.5 s in total, which is past its 1-second time, it has hidden.
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void Task_AddedAndRemovedByTheConsole_TheHudListSaysSo()
        {
            GameFixture.StartGame();
            UIText list = Object.FindObjectOfType<PlayerHUD>().taskManager.text;
            // The console form is "task add <id> <text>", and removal takes only the id.
            Program.Play("task add test_water Find_water");
            Assert.Contains("Find_water", list.text);
            Program.Play("task remove test_water");
            Assert.DoesNotContain("Find_water", list.text);
        }

        [Fact]
        public void News_ShowsUntilItsCloseButton_TwoInARowEachEndOnce()
        {
            // Two news items are queued and then followed by a 3-second wait.
            Trigger trigger = Run(News("Bridge down"), News("Rain"), new WaitTimeAction(3f));
            EngineHost.Wait(2f);
            Assert.Equal("Bridge down", UINews.GetInstance().m_text.text);
            Program.Play("@click UINews(Clone)/Close");
            EngineHost.Wait(2f);
            // The second news appears only after the first one's Close button is clicked.
            Assert.Equal("Rain", UINews.GetInstance().m_text.text);
            Program.Play("@click UINews(Clone)/Close");
            EngineHost.Wait(1f);
            // After the last Close the news window stays but is inactive.
            Assert.False(UINews.GetInstance().gameObject.activeSelf);
            Assert.False(trigger.done);   // the wait after the news still runs
        }

        [Fact]
        public void SlideShow_EndsWhenItsLastClipHasRun()
        {
            var slide = new SlideClip { startTime = 0f, duration = 1f, sprite = new SSpriteProperty(new SSPrite("Sprites/Common/dalvetra_01")) };
            var subtitle = new SlideSubtitleClip { startTime = 0.5f, duration = 1f, text = new LText(false, "Years later") };
            // The slide runs from 0 to 1 s and the subtitle from 0.5 to 1.5 s, so the show ends at
            // 1.5 s.
            Trigger trigger = Run(new SlideShowAction { fontPath = "Fonts/main", slideClips = new[] { slide }, subtitlesClips = new[] { subtitle } });
            // At 1.2 s the subtitle is still running.
            EngineHost.Wait(1.2f);
            Assert.NotNull(GameObject.Find("_slide_show_player_"));
            Assert.False(trigger.done);
            EngineHost.Wait(0.5f);
            // At 1.7 s the show has ended and its player object is gone.
            Assert.True(trigger.done);
            Assert.Null(GameObject.Find("_slide_show_player_"));
        }

        [Fact]
        public void FadedText_ShowsTheDayFadeUntilTheFadeHasRun()
        {
            // the prefab holds the screen for 1 s, then the background fades for the given time
            Trigger trigger = Run(new CreateFadedText { text = new LText(false, "Day 2"), originColor = Color.black, targetColor = new Color(0, 0, 0, 0), time = 1f });
            // At 1.5 s, inside the 2 s of hold plus fade, the fade is still up.
            EngineHost.Wait(1.5f);
            Assert.Equal("Day 2", Object.FindObjectOfType<DayFade>().text);
            Assert.False(trigger.done);
            // At 2.5 s the fade has finished and the trigger is done.
            EngineHost.Wait(1f);
            Assert.True(trigger.done);
            Assert.Null(Object.FindObjectOfType<DayFade>());
        }

        [Fact]
        public void HoverHint_ShowsWhileThePointerStaysOnTheEnergyBar_GoesWhenItLeaves()
        {
            GameFixture.StartGame();
            // The click puts the pointer on the energy bar, and the hint appears only after it has
            // rested there for 1.5 s.
            Program.Play("@click EnergyBar");
            EngineHost.Wait(1.5f);
            ContextMenu hint = Object.FindObjectOfType<ContextMenu>();
            Assert.Equal("Group energy", hint.items[0].text.GetText());
            // Clicking a tile moves the pointer off the bar, which removes the hint.
            Program.Play("@click tile_2x3");
            Assert.Null(Object.FindObjectOfType<ContextMenu>());
        }

        [Fact]
        public void PresentationCheck_FromTheTriggerLibrary_RunsNewsSlidesFadeAndHighlight()
        {
            GameFixture.StartGame();
            Program.Play("trigger invoke presentation_check");
            // The news is expected as soon as the invoke returns, before any wait.
            Assert.Equal("News: the bridge is down", UINews.GetInstance().m_text.text);
            Program.Play("@click UINews(Clone)/Close");
            // the slide show (2 s) runs before the faded text
            GameFixture.WaitUntil(() => Object.FindObjectOfType<DayFade>() != null, 4f);
            Assert.Equal("Day 2", Object.FindObjectOfType<DayFade>().text);
            // The highlight object appears after the fade and is gone once the highway has
            // emptied.
            GameFixture.WaitUntil(() => GameObject.Find("_MenuButton_sel_") != null, 3f);
            Assert.NotNull(GameObject.Find("_MenuButton_sel_"));
            GameFixture.WaitUntil(() => ActionsHighway.IsEmpty(), 3f);
            Assert.Null(GameObject.Find("_MenuButton_sel_"));
        }

        [Fact]
        public void NewGame_GroupIsTheFivePawnsChosenByClicks_ALockedOrASixthPawnIsRefused()
        {
            // Victor's unlock state is saved before he is locked, and the finally block restores
            // it exactly.
            bool victorUnlocked = PawnUnlockersManager.IsPawnUnlocked("Victor");
            PawnUnlockersManager.unlockedCharacters.RemoveAll(id => id == "Victor");
            try
            {
                UICharacterSelection ui = NewGame();
                // All six pawns are offered, including the locked one.
                Assert.Equal(6, ui.selection.AllPawns.Length);

                string[] chosen = { "Jude", "Adam", "AdelParker", "Joel", "MaxSmith" };
                // A card that blanks a locked pawn's stats shows them again for the next pawn.
                ui.pawnInfo.ignoreLock = true;
                // A new UIText object is attached as the health text so that the test can read
                // what the card writes.
                ui.pawnInfo.healthTextComponent = new GameObject("Health").AddComponent<UIText>();
                Choose("Victor");   // locked
                // A locked pawn is refused, so nothing is selected.
                Assert.Equal(0, ui.selection.PawnsSelected());
                foreach (string id in chosen) Choose(id);
                Pawn shown = ui.pawnInfo.associatedPawn;
                // The card shows the last chosen pawn as value/max, for example "80/100", and not
                // the blanks left by the locked pawn.
                Assert.Equal(shown.health.GetValue() + "/" + shown.health.maxValue, ui.pawnInfo.healthTextComponent.text);
                PawnUnlockersManager.unlockedCharacters.Add("Victor");
                // Victor is now unlocked, but he would be a sixth choice, so the five chosen pawns
                // stay as they are.
                Choose("Victor");   // a sixth
                // The selection must keep the five pawns in the order they were clicked.
                Assert.Equal(chosen, ui.selection.selectedPawns.Select(i => ui.selection.AllPawns[i].dataID));

                Program.Play("@click UIPawnsSelection(Clone)/Continue");
                EngineHost.Wait(1f);
                Assert.Null(Object.FindObjectOfType<UICharacterSelection>());
                // The started group holds the same pawns in the same order.
                Assert.Equal(chosen, RefugeesGame.GetPlayerGroup().GetPawns().Select(p => p.dataID));
            }
            finally
            {
                PawnUnlockersManager.unlockedCharacters.Remove("Victor");
                if (victorUnlocked) PawnUnlockersManager.unlockedCharacters.Add("Victor");
            }
        }

        /// <summary>A new game from the main menu, up to its choice of pawns; each pawn's slot is named after the pawn.</summary>
        static UICharacterSelection NewGame()
        {
            EngineHost.Wait(5f);
            Program.Play("@click MainMenu/NewGame");
            Program.Play("@click MainMenu/NewGame");   // the confirm, if a save exists
            EngineHost.Wait(3f);
            var ui = Object.FindObjectOfType<UICharacterSelection>();
            // The slots are renamed so that Choose can address them by pawn id as Grid/<id>.
            foreach (SelectablePawn slot in ui.gridRT.GetComponentsInChildren<SelectablePawn>()) slot.name = slot.obj.dataID;
            return ui;
        }

        static void Choose(string pawn)
        {
            // The pawn's slot is clicked first, then the selection's Toggle button.
            Program.Play("@click Grid/" + pawn);
            Program.Play("@click UIPawnsSelection(Clone)/Toggle");
        }
    }
}
