/*
 * Passive item effect that raises crit damage by a percentage when the value asked for is crit
 * damage. An editor-set list of weapon ids can limit it to attacks made with those weapons, and
 * that list is saved and loaded with the item's other data.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;

using FastSerialization;
using PT = Refugees.Game.PROPERTIES;
using TextBattle = Refugees.Game.TextBattle;

[HelpWindowItem("Passive Item's skills", "Increases incoming crit damage")]
public class Crit_Boost : Item_Passive_Action
{
    [EditInEditor] public string[] weaponIDs { get; set; }

    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != PT.CRIT_DAMAGE_ID)
            return;

        bool enough = false;
        // An empty or unset weapon list means the boost applies whatever weapon the attacker
        // holds.
        if (weaponIDs == null || weaponIDs.Length == 0)
        {
            enough = true;
        }
        else
        {
            foreach (string weaponID in weaponIDs)
            {
                if (weaponID == cast_obj<TextBattle.DamageInfo>(value).from.pawn.GetWeaponHelper().item.dataID)
                {
                    enough = true;
                    break;
                }
            }
        }

        if (!enough)
        {
            return;
        }

        int damage_boost = item.properties.GetPropertyValue<int>(PT.CRIT_DAMAGE_ID);

        TextBattle.DamageInfo DamageInfo = cast_obj<TextBattle.DamageInfo>(value);
        // Percentage boost on the hit's crit damage: crit 40 with boost 50 gives 40 + 20 = 60, and
        // the added part is truncated toward zero.
        DamageInfo.hit.critDamage += (int)((float)DamageInfo.hit.critDamage / 100f * damage_boost);

        value = cast_obj<T>(DamageInfo);
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["weaponIDs"] = weaponIDs.ToFS_SerializationList<string>();
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        weaponIDs = (string[])map.GetObjAs<FS_SerializationList<string>>("weaponIDs");
    }
}
