/*
 * Generates a pawn group from settings built here and the player's group, then gives the group a
 * generated inventory and a world position. It can also write the new group's instance id into a
 * property buffer. Invoke ends with Done on every path: when the group was built, when generation
 * failed, or when a one-shot action was already spent. OnSerialize writes the editor fields and
 * the invoked flag, and OnDeserialize reads them back under the same keys, so the key strings in
 * both methods must match.
 */
using System;
using FastSerialization;
using Refugees;
using Common = Refugees.Common;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using static Refugees.Game.Entities.PawnGroupGenerator;
using Refugees.Util;


/// <summary>
/// Action to generate pawns group in the world
/// </summary>
public class GeneratePawnsGroupAction : HighwayAction
{
    /// <summary>
    /// Property to store the instance id of the generated group in
    /// </summary>
    [EditInEditor]
    public SStringProperty storeAs { get; set; }

    /// <summary>
    /// Template id to generate pawn group from
    /// </summary>
    [EditInEditor]
    public SStringProperty templateID { get; set; }

    /// <summary>
    /// Group type
    /// </summary>
    [EditInEditor]
    public Tag groupType{ get; set; }
    
    /// <summary>
    /// Location of the new group
    /// </summary>
    [EditInEditor]
    public SIntVector2 location { get; set; }
    
    /// <summary>
    /// Difficulty of the group
    /// </summary>
    [EditInEditor]
    public SIntProperty difficultyOffset { get; set; }
    
    /// <summary>
    /// Generate once
    /// </summary>
    [EditInEditor]
    public bool once { get; set; }

    /// <summary>
    /// Set on the first run and saved with the action, so a one-shot action stays spent after a
    /// save is loaded.
    /// </summary>
    private bool invoked = false;
    
    public override void Invoke()
    {
        base.Invoke();
        // With once set, every run after the first skips generation and only completes.
        if (once && invoked)
        {
            Done();
            return;
        }
        invoked = true;
        
        // A null property and an empty value both lead to the untemplated branch below.
        string _templateID = templateID == null ? null : templateID.Value;
        PawnsGroup group;
        if (string.IsNullOrEmpty(_templateID))
        {
            // Amount is drawn fresh on each run from Common.Random.Range(1, 5). Difficulty is the
            // offset cast to ushort, so in an unchecked context a negative offset such as -1 wraps
            // to 65535.
            group = PawnGroupGenerator.GeneratePawnGroup(
                RefugeesGame.GetPlayerGroup(), new PawnsGroupGeneratorSettings
                {
                    difficulty = (ushort) difficultyOffset.Value,
                    groupType = groupType,
                    amount = Common.Random.Range(1, 5)
                }, location.Value
            );
        }
        else
        {
            // Same settings as the branch above plus the template property itself; the two
            // branches differ only in templateID.
            group = PawnGroupGenerator.GeneratePawnGroup(
                RefugeesGame.GetPlayerGroup(), new PawnsGroupGeneratorSettings
                {
                    difficulty = (ushort) difficultyOffset.Value,
                    templateID = templateID,
                    groupType = groupType,
                    amount = Common.Random.Range(1, 5)
                }, location.Value
            );
        }

        // On failure nothing is stored in storeAs and the action still completes.
        if (group == null)
        {
            RDEBUG.LOG("Coudn't generate pawn group");
            Done();
            return;
        }
        
        // The inventory uses the same difficulty offset and replaces whatever inventory the
        // generator gave the group.
        GridInventory inventory = Refugees.Game.Entities.PlayerItemsGenerator.GenerateInventory(
            (ushort) difficultyOffset.Value, 10, 3, 5
        );

        group.inventory = inventory;

        group.woldLocation = location;

        // The id is written only when storeAs names a buffer; otherwise the group is created but
        // not recorded.
        if (storeAs != null && !string.IsNullOrEmpty(storeAs.bufferID))
        {
            storeAs.Value = group.InstanceID;
        }
        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["storeAs"] = storeAs;
        map["templateID"] = templateID;
        map["groupType"] = groupType;
        map["location"] = location;
        map["difficultyOffset"] = difficultyOffset;
        map.Bools["once"] = once;
        map.Bools["invoked"] = invoked;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        storeAs = (SStringProperty) map["storeAs"];
        templateID = (SStringProperty) map["templateID"];
        groupType = (Tag) map["groupType"];
        location = (SIntVector2) map["location"];
        difficultyOffset = (SIntProperty) map["difficultyOffset"];
        once = map.Bools["once"];
        invoked = map.Bools["invoked"];
    }
}
