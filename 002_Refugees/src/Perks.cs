/*
 * Defines a set of character perks, each a Perk subclass with its own id, icon path and localized
 * name and info text. Most change game numbers by overriding a hook that receives a ref value,
 * calling the base hook first and then adjusting the value it gets back. Tunables start as field
 * defaults, and OnActivate overwrites them from the gameplay config when that map is loaded. Two
 * perks subscribe to world events only while they are active and act on the whole group on each
 * game move. One perk keeps a counter that is saved and restored.
 */
using UnityEngine;
using Refugees.Game;
using Refugees.Config;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Game.Entities;
using Refugees.Util;
using Refugees.Game.Perks;
using Refugees.Game.TextBattle;
using FastSerialization;

/// <summary>
/// Heals every wounded member of the owner's group, including the owner, on each game move while
/// the perk is active.
/// </summary>
public class HelperPerk: Perk, IListener
{
	private int health_restore = 2;

	public HelperPerk() : base("helper_perk", "Sprites/UI/Icons/perks_doctor", new LText("helper_perk"), new LText("helper_perk_info")) {}

	/// <summary>
	/// The base runs first. The config value, passed by ref, can replace the default of 2 before
	/// the listener is registered, so the first event already uses the configured amount.
	/// </summary>
	protected override void OnActivate()
    {
		base.OnActivate();
		ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
		if(c!=null) {
            c.GetInt("helper_perk_health_restore", ref health_restore);
		}
        MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	/// <summary>
	/// Unregisters from the same group it registered with in OnActivate, so a deactivated perk
	/// stops healing.
	/// </summary>
	protected override void OnDeactivate()
    {
        base.OnDeactivate();
        MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    /// <summary>
    /// Only GAME_MOVE is handled, and a perk with no owning pawn does nothing. Only members below
    /// max health are healed. A member at 9 of 10 with a restore of 2 gets 2 added, and what that
    /// leaves depends on the health type's own limits.
    /// </summary>
    public void OnNotify(EventID ev)
    {
        if (ev != EVENTS.GAME_MOVE) return;
        if (pawn == null) return;
        RDEBUG.ASSERT(!pawn.group, "Target pawn's group is not set or group is invalid! Pawn ID \"{0}\"", pawn.InstanceID);
        PawnsGroup gr = (PawnsGroup)pawn.group;
        foreach (EntityPtr<Pawn> p in gr.pawns)
        {
            Pawn pp = (Pawn)p;
            if (pp.health < pp.health.maxValue)
            {
                pp.health += health_restore;
            }
        }
    }
}

/// <summary>
/// Adds flat bonuses to the hunt numbers built by the base hook. With the defaults, a 40 chance and
/// a 1 to 3 yield become 70 and 3 to 5.
/// </summary>
public class HunterPerk : Perk
{
    private int success_chance = 30;
    private int min_amount = 2;
    private int max_amount = 2;

    public HunterPerk() : base("hunter_perk", "Sprites/UI/Icons/perk_hunt", new LText("hunter_perk"), new LText("hunter_perk_info")) {}

	protected override void OnActivate()
    {
		base.OnActivate();
		ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
		if(c!=null) {
            c.GetInt("hunter_perk_success_chance", ref success_chance);
            c.GetInt("hunter_perk_min_amount", ref min_amount);
            c.GetInt("hunter_perk_max_amount", ref max_amount);
		}
	}

    public override void OnCampHunt(ref HuntInfo info)
    {
        base.OnCampHunt(ref info);
        info.successChance += success_chance;
        info.minAmount += min_amount;
        info.maxAmount += max_amount;
    }
}

/// <summary>
/// Boosts critical damage only for handheld weapons.
/// </summary>
public class FighterPerk : Perk
{
    private int crit = 30;

    public FighterPerk() : base("fighter_perk", "Sprites/UI/Icons/perk_fighter", new LText("fighter_perk"), new LText("fighter_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("fighter_perk_crit", ref crit);
        }
    }
    public override void OnAttack(ref DamageInfo damage)
    {
        base.OnAttack(ref damage);
        // Ranged attacks leave the damage untouched here. SniperPerk handles those.
        if (pawn.GetWeaponHelper().weaponType != WEAPON_TYPE.HANDHELD) return;
        damage.hit.critDamage += crit;
    }
}

/// <summary>
/// Discounts purchases only. The config key it reads carries the seller prefix.
/// </summary>
public class BuyerPerk : Perk
{
    private float buy_mult = 0.9f;

    public BuyerPerk() : base("buyer_perk", "Sprites/UI/Icons/perks_buye", new LText("buyer_perk"), new LText("buyer_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetFloat("seller_perk_buy_mult", ref buy_mult);
        }
    }
    public override void OnGetItemCost(Item item, bool sell, ref int cost)
    {
        base.OnGetItemCost(item, sell, ref cost);
        if (sell) return;
        // The product is cast to int, which truncates, so a cost of 15 becomes 13 rather than
        // 13.5.
        cost = (int)(cost * buy_mult);
    }
}
/// <summary>
/// Raises sale prices only and leaves purchases unchanged.
/// </summary>
public class SellerPerk : Perk
{
    private float sell_mult = 1.05f;

    public SellerPerk() : base("seller_perk", "Sprites/UI/Icons/perks_seller", new LText("seller_perk"), new LText("seller_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetFloat("seller_perk_sell_mult", ref sell_mult);
        }
    }
    public override void OnGetItemCost(Item item, bool sell, ref int cost)
    {
        base.OnGetItemCost(item, sell, ref cost);
        if (!sell) return;
        // Truncation can eat the markup on cheap items. A cost of 10 times 1.05 is about 10.5 and
        // stays 10.
        cost = (int)(cost * sell_mult);
    }
}

/// <summary>
/// Widens the camp exploration search radius by a flat amount.
/// </summary>
public class ExplorerPerk : Perk
{
    private int radius = 2;

    public ExplorerPerk() : base("explorer_perk", "Sprites/UI/Icons/perk_scout", new LText("explorer_perk"), new LText("explorer_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("explorer_perk_radius", ref radius);
        }
    }

    public override void OnCampExplore(ref ExploreInfo info)
    {
        base.OnCampExplore(ref info);
        info.searchRadius += radius;
    }
}

/// <summary>
/// Mirrors HelperPerk, but on each game move it lowers stress for group members instead of raising
/// health.
/// </summary>
public class PsychologistPerk : Perk, IListener
{
    private int stress_restore = 5;

    public PsychologistPerk() : base("psychologist_perk", "Sprites/UI/Icons/perks_psychologist", new LText("psychologist_perk"), new LText("psychologist_perk_info")) { }

    protected override void OnActivate()
    {
		base.OnActivate();
		ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
		if(c!=null) {
            c.GetInt("psychologist_perk_stress_restore", ref stress_restore);
		}
        MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
	}

	protected override void OnDeactivate()
    {
        base.OnDeactivate();
        MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    /// <summary>
    /// Only members with positive stress are affected. Each one loses the full stress_restore
    /// amount even when its stress is smaller than that.
    /// </summary>
    public void OnNotify(EventID ev)
    {
        if (ev != EVENTS.GAME_MOVE) return;
        if (pawn == null) return;
        RDEBUG.ASSERT(!pawn.group, "Target pawn's group is not set or group is invalid! Pawn ID \"{0}\"", pawn.InstanceID);
        PawnsGroup gr = (PawnsGroup)pawn.group;
        foreach (EntityPtr<Pawn> p in gr.pawns)
        {
            Pawn pp = (Pawn)p;
            if (pp.stress > 0)
            {
                pp.stress -= stress_restore;
            }
        }
    }
}

/// <summary>
/// Adds a flat amount to the view radius produced by the base hook.
/// </summary>
public class FarsightedPerk : Perk
{
    private int view_radius = 2;

    public FarsightedPerk() : base("farsighted_perk", "Sprites/UI/Icons/perks_intelligence", new LText("farsighted_perk"), new LText("farsighted_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("farsighted_perk_view_radius", ref view_radius);
        }
    }

    public override void OnGetViewRadius(ref int radius)
    {
        base.OnGetViewRadius(ref radius);
        radius += view_radius;
    }
}

/// <summary>
/// Reduces the calories that cooking needs, in both the check and the actual cook.
/// </summary>
public class CookPerk : Perk
{
    private int calories_amount = 2;

    public CookPerk() : base("cook_perk", "Sprites/UI/Icons/perk_cook", new LText("cook_perk"), new LText("cook_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("cook_perk_calories_amount", ref calories_amount);
        }
    }

    /// <summary>
    /// The check is only lowered when the target is above 2. A target of 5 becomes 3, while a
    /// target of 2 stays 2.
    /// </summary>
    public override void OnCampCanCook(ref int current_amount, ref int target_amount)
    {
        base.OnCampCanCook(ref current_amount, ref target_amount);
        if (target_amount > 2)
        {
            target_amount -= calories_amount;
        }
    }

    /// <summary>
    /// Unlike the check above, this subtraction is unconditional on the cook's target.
    /// </summary>
    public override void OnCampCook(ref CookInfo info)
    {
        base.OnCampCook(ref info);
        info.targetCaloriesAmount -= calories_amount;
    }
}

/// <summary>
/// Scales incoming damage after the base hook has set it.
/// </summary>
public class UnbreakablePerk : Perk
{
    private float damage_mult = 0.5f;

    public UnbreakablePerk() : base("unbreakable_perk", "Sprites/UI/Icons/perks_impenetrable", new LText("unbreakable_perk"), new LText("unbreakable_perk_info")) { }

	protected override void OnActivate()
    {
		base.OnActivate();
		ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
		if(c!=null) {
            c.GetFloat("unbreakable_perk_damage_mult", ref damage_mult);
		}
	}

    public override void OnTakeDamage(ref DamageInfo damage)
    {
        base.OnTakeDamage(ref damage);
        // Truncates after scaling, so 7 damage at 0.5 becomes 3.
        damage.hit.damage = (int)(damage.hit.damage * damage_mult);
    }
}

/// <summary>
/// Cancels every other hunger tick for the owner.
/// </summary>
public class WellFedPerk : Perk
{
    /// <summary>
    /// Counts hunger events across the perk's life. It is persisted so the alternation continues
    /// after a load.
    /// </summary>
    private int attempt = 0;

    public WellFedPerk() : base("wellfed_perk", "Sprites/UI/Icons/perks_ascetic", new LText("wellfed_perk"), new LText("wellfed_perk_info")) { }

    /// <summary>
    /// Static, so the period is shared by every instance.
    /// </summary>
    private static int attemptThreshold = 2;

    public override void OnTakeHunger(ref HungerChangeInfo info)
    {
        base.OnTakeHunger(ref info);

        // The post-increment tests the old value. Attempts 0, 2 and 4 are zeroed, and attempts 1
        // and 3 pass through unchanged.
        if ((attempt++) % attemptThreshold == 0)
        {
            info.amount.SetValue(0);
        }
    }

    /// <summary>
    /// Stores the counter under the "attempt" key that OnDeserialize reads back.
    /// </summary>
    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map.Ints["attempt"] = attempt;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        attempt = map.Ints["attempt"];
    }
}

/// <summary>
/// Sets only its id, icon and texts and overrides no hooks.
/// </summary>
public class HealerPerk : Perk
{
    public HealerPerk() : base("healer_perk", "Sprites/UI/Icons/perks_paramedic", new LText("healer_perk"), new LText("healer_perk_info")) { }

}

/// <summary>
/// Adds a flat bonus to group luck. Its config key is the bare perk id.
/// </summary>
public class LuckyPerk : Perk
{
    private int add_luck = 30;

    public LuckyPerk() : base("lucky_perk", "Sprites/UI/Icons/perks_happy_03", new LText("lucky_perk"), new LText("lucky_perk_info")) { }

	protected override void OnActivate()
    {
		base.OnActivate();
		ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
		if(c!=null) {
            c.GetInt("lucky_perk", ref add_luck);
		}
	}

    public override void OnGetGroupLuck(ref int luck)
    {
        base.OnGetGroupLuck(ref luck);
        luck += add_luck;
    }
}

/// <summary>
/// Multiplies damage for ranged weapons only. With the default 1.5, a hit of 5 becomes 7 after
/// truncation.
/// </summary>
public class ShooterPerk : Perk
{
    private float damage_mult = 1.5f;

    public ShooterPerk() : base("shooter_perk", "Sprites/UI/Icons/perk_sniper", new LText("shooter_perk"), new LText("shooter_perk_info")) { }

	protected override void OnActivate()
    {
		base.OnActivate();
		ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
		if(c!=null) {
            c.GetFloat("shooter_perk_damage_mult", ref damage_mult);
		}
	}
    
    public override void OnAttack(ref DamageInfo damage)
    {
        base.OnAttack(ref damage);
        if (pawn.GetWeaponHelper().weaponType != WEAPON_TYPE.RANGED) return;
        damage.hit.damage = (int)(damage.hit.damage * damage_mult);
    }
}

/// <summary>
/// Whenever the owner gains stress, every other member of its group gains stress_amount as well.
/// </summary>
public class PanicPerk : Perk
{
    private int stress_amount = 2;

    public PanicPerk() : base("panic_perk", "Sprites/UI/Icons/perks_panic", new LText("panic_perk"), new LText("panic_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("panic_perk_stress_amount", ref stress_amount);
        }
    }

    // Stress spread by panic does not spread again, so two panicking pawns do not feed each other.
    private static bool spreading;

    /// <summary>
    /// The flag is set before the loop because each pp.AddStress can reach another PanicPerk's
    /// OnAddStress. That call returns at the flag check, so stress spreads only one step.
    /// </summary>
    public override void OnAddStress(ref StressChangeInfo info)
    {
        base.OnAddStress(ref info);
        if (spreading) return;
        spreading = true;
        foreach (EntityPtr<Pawn> p in pawn.group.GetValue().pawns)
        {
            Pawn pp = (Pawn)p;
            // Skips the owner, which has already received the original stress.
            if (pp == pawn) continue;
            pp.AddStress(new StressChangeInfo(stress_amount));
        }
        spreading = false;
    }
}

/// <summary>
/// Adds critical damage only for ranged weapons. Combined with ShooterPerk, a ranged attack gets
/// both the multiplier and the crit bonus.
/// </summary>
public class SniperPerk : Perk
{
    private int crit = 20;

    public SniperPerk() : base("sniper_perk", "Sprites/UI/Icons/perk_sniper", new LText("sniper_perk"), new LText("sniper_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("sniper_perk_crit", ref crit);
        }
    }

    public override void OnAttack(ref DamageInfo damage)
    {
        base.OnAttack(ref damage);
        if (pawn.GetWeaponHelper().weaponType != WEAPON_TYPE.RANGED) return;
        damage.hit.critDamage += crit;
    }
}

/// <summary>
/// Heals wounded group members, including the owner, once per battle turn.
/// </summary>
public class FirstHelpPerk : Perk
{
    private int health_restore = 10;

    public FirstHelpPerk() : base("first_help_perk", "Sprites/UI/Icons/perks_first_aid", new LText("first_help_perk"), new LText("first_help_perk_info")) { }

    protected override void OnActivate()
    {
        base.OnActivate();
        ConfigMap c = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (c != null)
        {
            c.GetInt("first_help_perk_health_restore", ref health_restore);
        }
    }

    public override void OnBattleTurn()
    {
        base.OnBattleTurn();
        foreach (EntityPtr<Pawn> p in pawn.group.GetValue().pawns)
        {
            Pawn pp = (Pawn)p;
            if (pp.health < pp.health.maxValue)
            {
                // Healing goes through AddHealth with a change info rather than adding to health
                // directly as HelperPerk does, so whatever processing AddHealth applies also
                // covers this heal.
                pp.AddHealth(new HealthChangeInfo(health_restore));
            }
        }
    }
}
