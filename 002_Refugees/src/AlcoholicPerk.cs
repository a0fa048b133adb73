/*
 * A perk that, while active, may add stress to its pawn on each game move, at a configurable
 * chance. OnActivate loads the chance and the stress amount from the gameplay config and registers
 * the perk for world events. OnDeactivate unregisters it.
 */
using UnityEngine;
using Refugees.Game.Perks;

public class AlcoholicPerk : Perk, Refugees.Common.Abstract.IListener {
	private int random_chance = 5;
	private int stress_amount = 15;

	public AlcoholicPerk() : base("alcoholic_perk", "Sprites/UI/Icons/perk_alcohol", new LText("alcoholic_perk"), new LText("alcoholic_perk_info")) {
	}

	protected override void OnActivate() {
		base.OnActivate();

		Refugees.Config.ConfigMap config = Refugees.Game.CONFIG_LOADER.GAMEPLAY_CONFIG;
		if (config != null) {
			// The defaults of 5 and 15 are kept when the config has no such key or there is no
			// config.
			config.GetInt("alcoholic_perk_random_chance", ref random_chance);
			config.GetInt("alcoholic_perk_stress_amount", ref stress_amount);
		}

		MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	protected override void OnDeactivate() {
		base.OnDeactivate();

		MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	public void OnNotify(Refugees.Common.Events.EventID ev) {
		if (ev != Refugees.Game.EVENTS.GAME_MOVE) {
			return;
		}

		// The chance is rolled out of 100, so random_chance works as a percentage.
		if (!Refugees.Common.Random.RandomChance(random_chance, 100)) {
			return;
		}

		// A perk with no pawn turns itself off instead of applying stress.
		if (pawn == null) {
			Deactivate();
			return;
		}

		pawn.stress += stress_amount;
	}
}
