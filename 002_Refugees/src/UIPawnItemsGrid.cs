/*
 * Extends the item grid with one extra cell for the pawn's weapon. That cell is kept at
 * WEAPON_LOCATION and is backed directly by pawn.weapon, not by the grid's own storage. Each grid
 * operation checks for that location first and otherwise defers to the base grid. Putting in or
 * taking out the weapon raises GROUP_WEAPON_CHANGE, and adding to an ordinary cell of a player
 * pawn records the item and raises PLAYER_ADD_ITEM.
 */
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using UnityEngine;
using UnityEngine.UI;

public class UIPawnItemsGrid : UIItemsGrid {
    public Image weaponImage;
    public UIButton weaponButton;

    /// <summary>
    /// Pawn
    /// </summary>
    public Pawn pawn;

    /// <summary>
    /// The negated one vector serves as the weapon cell's key, kept apart from the locations of the
    /// ordinary cells.
    /// </summary>
    public static readonly IntVector2 WEAPON_LOCATION = -IntVector2.one;

    public override void GenerateGrid() {
        // The weapon button is added after the base grid is generated, so itemButtons holds the
        // ordinary cells plus one entry keyed by WEAPON_LOCATION.
        base.GenerateGrid();
        // add weapon button
        itemButtons.Add(WEAPON_LOCATION, new CellButton(this, WEAPON_LOCATION, weaponImage, weaponButton));
    }

    protected override bool OnAddItem(Item item, IntVector2 location) {
        if (location == WEAPON_LOCATION) {
            // The weapon cell accepts an item only when it is empty and the item is tagged WEAPON;
            // anything else returns false and leaves the pawn unchanged.
            if (pawn.weapon == null && item.itemType == TAGS.WEAPON) {
                pawn.weapon = item;
                MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.GROUP_WEAPON_CHANGE);
                return true;
            } else {
                return false;
            }
        } else {
            bool result = base.OnAddItem(item, location);
            if (result) {
                if (pawn.tags.Contains(TAGS.PLAYER_PAWN)) {
                    // Only player pawns record the last added item's InstanceID in the main
                    // storage, and only when the base grid accepted the item.
                    ValuesStorage.Main.SetString("PLAYER_LAST_ADDED_ITEM", item.InstanceID);
                    MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.PLAYER_ADD_ITEM);
                }
            }
            return result;
        }
    }

    public override Item GetItem(IntVector2 location) {
        if (location == WEAPON_LOCATION) {
            if (pawn.weapon == null) {
                return null;
            } else {
                return pawn.weapon;
            }
        } else {
            return base.GetItem(location);
        }
    }

    protected override Item DoTakeItem(IntVector2 location) {
        if (location == WEAPON_LOCATION) {
            Item weapon = pawn.weapon;
            if (weapon == null) {
                return null;
            } else {
                // The weapon is cleared from the pawn before the change is announced, so listeners
                // see the empty slot.
                pawn.weapon = null;
                MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.GROUP_WEAPON_CHANGE);
                return weapon;
            }
        } else {
            return base.DoTakeItem(location);
        }
    }

    public override bool GetFitLocation(Item item, ref IntVector2 location) {
        if (location == WEAPON_LOCATION) {
            // location is left unchanged for the weapon cell; the result is true only for a weapon
            // while no weapon is equipped.
            if (item.itemType != TAGS.WEAPON || pawn.weapon != null) {
                return false;
            }
            return true;
        } else {
            return base.GetFitLocation(item, ref location);
        }
    }

    protected override void OnUpdateCell(CellButton button) {
        if (button.location == WEAPON_LOCATION) {
            // weapon respresent
            if (pawn.GetWeaponHelper().item != null) {
                button.icon.enabled = true;
                button.icon.sprite = pawn.GetWeaponHelper().item.GetSprite();
            } else {
                button.icon.enabled = false;
            }
        } else {
            base.OnUpdateCell(button);
        }
    }
}
