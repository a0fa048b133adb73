/*
 * Wraps an item as a weapon whose stats all live in the item's property bag, so every getter and
 * setter reads or writes the item directly. Construction marks the item as a weapon, adds any
 * missing stats with defaults, and reads its numbered effects. Durability drives both damage and
 * look: a broken weapon deals only a random low hit with no crit and shows its broken sprite.
 * WeaponHit carries the base and crit damage of one hit.
 */
using Refugees.Common;

using System;
using System.Collections.Generic;
using PROPERTIES = Refugees.Game.PROPERTIES;
using UnityEngine;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// Result of one attack roll: base damage and separate crit damage, which is zero when no crit
    /// was rolled.
    /// </summary>
    public struct WeaponHit
    {
        public int damage;

        public int critDamage;

        public WeaponHit(int damage, int critDamage)
        {
            this.damage = damage;
            this.critDamage = critDamage;
        }
    }

    /// <summary>
    /// Holds no stats of its own, so two helpers over the same item see each other's changes at
    /// once.
    /// </summary>
    public class WeaponHelper
    {
        public Item item
        {
            get;
            private set;
        }
        // stats
        public int minDamage
        {
            get
            {
                return this.item.properties.GetPropertyValue<int>(PROPERTIES.WEAPON_MIN_DAMAGE_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.WEAPON_MIN_DAMAGE_ID, value);
            }
        }

        public int maxDamage
        {
            get
            {
                return this.item.properties.GetPropertyValue<int>(PROPERTIES.WEAPON_MAX_DAMAGE_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.WEAPON_MAX_DAMAGE_ID, value);
            }
        }

        /// <summary>
        /// Read by CalculateCriticalDamage as the first argument of a chance roll against 100, not
        /// as an amount of damage.
        /// </summary>
        public int criticalDamage
        {
            get
            {
                return this.item.properties.GetPropertyValue<int>(PROPERTIES.WEAPON_CRIT_DAMAGE_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.WEAPON_CRIT_DAMAGE_ID, value);
            }            
        }

        /// <summary>
        /// Current durability; TickHealth lowers it by one at a time and never below zero.
        /// </summary>
        public int health
        {
            get
            {
                return this.item.properties.GetPropertyValue<int>(PROPERTIES.ITEM_HEALTH_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.ITEM_HEALTH_ID, value);
            }            
        }

        /// <summary>
        /// Maximum durability; zero marks a weapon that never wears down or breaks.
        /// </summary>
        public int healthMax
        {
            get
            {
                return this.item.properties.GetPropertyValue<int>(PROPERTIES.ITEM_HEALTH_MAX);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.ITEM_HEALTH_MAX, value);
            }            
        }

        /// <summary>
        /// Sprite path inside "ResourcesLib" for the broken look; defaults to an empty string.
        /// </summary>
        public string brokenSpritePath
        {
            get
            {
                return this.item.properties.GetPropertyValue<string>(PROPERTIES.BROKEN_ITEM_SPRITE_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.BROKEN_ITEM_SPRITE_ID, value);
            }
        }

        public int improvement
        {
            get
            {
                return this.item.properties.GetPropertyValue<int>(PROPERTIES.WEAPON_IMPROVEMENT_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.WEAPON_IMPROVEMENT_ID, value);
            }
        }

        public WEAPON_TYPE weaponType
        {
            get
            {
                return this.item.properties.GetPropertyValue<WEAPON_TYPE>(PROPERTIES.WEAPON_TYPE_ID);
            }
            set
            {
                this.item.properties.SetPropertyValue(PROPERTIES.WEAPON_TYPE_ID, value);   
            }
        }

        /// <summary>
        /// Effect names read from properties effect_1, effect_2 and onward at construction; later
        /// property changes do not update this list.
        /// </summary>
        public List<string> effects
        {
            get;
            private set;
        }

        /// <summary>
        /// Chances read from effect_chance_1 onward in a separate scan, so their count is not
        /// checked against effects.
        /// </summary>
        public List<int> effectsChances
        {
            get;
            private set;
        }

        // constructor 
        public WeaponHelper(Item item)
        {
            this.item = item;

            // The item is turned into a weapon even if it had another type.
            if (!(this.item.itemType == TAGS.WEAPON))
            {
                this.item.itemType = TAGS.WEAPON;
            }

            #region Creates stats in Item_Object if not exists
            // Missing stats are added as zero, an empty sprite path and the handheld type so the
            // getters can read them; values already present are kept.
            if (!(this.item.properties.HasProperty(PROPERTIES.WEAPON_MIN_DAMAGE_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.WEAPON_MIN_DAMAGE_ID, 0);
            }
            
            if(!(this.item.properties.HasProperty(PROPERTIES.WEAPON_MAX_DAMAGE_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.WEAPON_MAX_DAMAGE_ID, 0);
            }

            if(!(this.item.properties.HasProperty(PROPERTIES.WEAPON_CRIT_DAMAGE_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.WEAPON_CRIT_DAMAGE_ID, 0);
            }

            if(!(this.item.properties.HasProperty(PROPERTIES.ITEM_HEALTH_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.ITEM_HEALTH_ID, 0);    
            }

            if(!(this.item.properties.HasProperty(PROPERTIES.ITEM_HEALTH_MAX)))
            {
                this.item.properties.AddProperty(PROPERTIES.ITEM_HEALTH_MAX, 0);
            }

            if(!(this.item.properties.HasProperty(PROPERTIES.BROKEN_ITEM_SPRITE_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.BROKEN_ITEM_SPRITE_ID, string.Empty);
            }

            if(!(this.item.properties.HasProperty(PROPERTIES.WEAPON_IMPROVEMENT_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.WEAPON_IMPROVEMENT_ID, 0);
            }

            if(!(this.item.properties.HasProperty(PROPERTIES.WEAPON_TYPE_ID)))
            {
                this.item.properties.AddProperty(PROPERTIES.WEAPON_TYPE_ID, WEAPON_TYPE.HANDHELD);
            }

            effects = new List<string>();
            int tempEffectCounter = 1;
            string effectid = "effect_{0}";
            string t = string.Format(effectid, tempEffectCounter);
            // Scans consecutive numbers until the first missing one: with effect_1, effect_2 and
            // effect_4 only two names are read.
            while (this.item.properties.HasProperty(t))
            {
                string effectname = this.item.properties.GetPropertyValue<string>(t);
                effects.Add(effectname);
                t = string.Format(effectid, ++tempEffectCounter);
            }

            effectsChances = new List<int>();
            tempEffectCounter = 1;
            effectid = "effect_chance_{0}"; ;
            t = string.Format(effectid, tempEffectCounter);
            while (this.item.properties.HasProperty(t))
            {
                int effectchance = this.item.properties.GetPropertyValue<int>(t);
                effectsChances.Add(effectchance);
                t = string.Format(effectid, ++tempEffectCounter);
            }
            #endregion
        }

        public static WeaponHelper MakeItemAWeapon(Item item)
        {
            return new WeaponHelper(item);
        }

        // Funcitons

        public bool IsBroken()
        {
            // Broken means no health left on a weapon that has a maximum; health 0 with healthMax
            // 0 is not broken.
            return (health <= 0 && healthMax != 0);
        }

        // Degrade weapon after a session
        public void TickHealth()
        {
            // Weapons with healthMax 0 never lose health, and health stops at zero.
            if (health > 0 && healthMax != 0)
            {
                --health;
            }
        }

        /// <summary>
        /// A working weapon always deals maxDamage as base plus a crit roll; minDamage only bounds
        /// a broken weapon's random hit.
        /// </summary>
        public WeaponHit CalculateDamage()
        {
            if (IsBroken())
            {
                // Broken weapons skip the crit roll and deal a random amount from
                // Common.Random.Range between 0 and minDamage.
                return new WeaponHit(Common.Random.Range(0,minDamage), 0);
            }
            var currentWeaponStats = new WeaponHit(maxDamage, CalculateCriticalDamage());

            return currentWeaponStats;
        }

        public int CalculateCriticalDamage()
        {
            int crit;

            // On a successful roll the crit equals maxDamage, so a crit with maxDamage 12 deals 12
            // base plus 12 crit.
            if (Common.Random.RandomChance(criticalDamage, 100))
            {
                crit = maxDamage;
            }
            else
            {
                crit = 0;
            }
            
            return crit;
        }

        /// <summary>
        /// Switches to the broken sprite as soon as IsBroken holds, otherwise uses the item's
        /// normal sprite.
        /// </summary>
        public Sprite GetSprite()
        {
            if(IsBroken())
            {
                return GetBrokenSprite();
            }
            else
            {
                return item.GetSprite();
            }
        }

        public Sprite GetBrokenSprite()
        {
            // Loaded from "ResourcesLib" on each call, using brokenSpritePath.
            return ResourcesLibrary.LoadSprite("ResourcesLib", brokenSpritePath);
        }   
    }
}
