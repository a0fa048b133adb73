/*
 * Ends the run once the player group is no longer alive. The rule listens on the world, game-mode,
 * UI and battle groups and checks the player group on every notification. On death it deactivates
 * itself and calls End, which turns off saving, deletes the save, clears the rules, and empties
 * and locks the action queue. End then queues a game-over dialogue, its close, a fade to black,
 * the unlock of the queue and finally the load of the MainMenu scene.
 */
using UnityEngine;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common;
using Refugees.Common.Types;
using UnityEngine.SceneManagement;
using Refugees.Pathfinding;
using Refugees.Dialogue;

public class GameOverRule : Rule, IListener
{
    private bool didEnd;

    public GameOverRule() { }

    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        MessageSystem.RegisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
        MessageSystem.RegisterListener(EVENT_GROUPS.UI_EVENT_GROUP, this);
        MessageSystem.RegisterListener(EVENT_GROUPS.BATTLE_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        MessageSystem.UnregisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
        MessageSystem.UnregisterListener(EVENT_GROUPS.UI_EVENT_GROUP, this);
        MessageSystem.UnregisterListener(EVENT_GROUPS.BATTLE_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
        if (playerGroup == null)
        {
            return;
        }

        if (!PawnsGroupUtility.IsAlive(playerGroup))
        {
            // Unregistering before End means further notifications no longer reach this rule while
            // the game-over sequence is queued.
            Deactivate();

            End();
        }
    }

    public void End()
    {
        // didEnd makes End do its work at most once, even if it is called again.
        if (didEnd)
        {
            return;
        }
        didEnd = true;

        RefugeesGame.allowSave = false;
        RefugeesGame.DeleteSave();

        RefugeesGame.GetRules().Clear();

        ActionsHighway.ClearAll();
        // The queue is locked with this rule as owner, and the ending actions are pushed with the
        // same owner; the pushed UnlockQueue is queued before the scene load.
        ActionsHighway.LockQueue(this);

        SetupDialogue setuper = new SetupDialogue();
        setuper.dialogue = new DialogueGraph();
        setuper.dialogue.Text = LocalizationManager.GetLText("gameover_text");
        setuper.dialogue.answers = new LText[] {new LText("gameover_button")};
        setuper.background = new SSpriteProperty(new SSPrite("Sprites/Events/Game_over"));
        setuper.character1 = new SSpriteProperty((SSPrite)null);
        setuper.character2 = new SSpriteProperty((SSPrite)null);
        ActionsHighway.PushAction(setuper, this);

        ActionsHighway.PushAction(new CloseDialogue(), this);
        ActionsHighway.PushAction(new FadeEffectAction() { originColor = Color.white, targetColor = Color.black, time = 0.5f, destroy = false }, this);

        ActionsHighway.PushAction(new PushVoidAction(ActionsHighway.UnlockQueue), this);
        ActionsHighway.PushAction(new PushVoidAction(() =>
        {
            SceneManager.LoadScene("MainMenu");
        }), this);
    }
}
