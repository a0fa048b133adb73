/*
 * Two story actions that edit the world's event points. AddEventPointAction creates an active
 * point of the given type at a location and adds it to the world's points manager.
 * RemoveEventPointAction looks up the point at a location and removes it from that list. Both log
 * and finish without change when no world exists, and both finish within the same Invoke call.
 */
using FastSerialization;
using Refugees.Util;
using Refugees.Common.Types;
using Refugees.Game;
using System.Collections.Generic;
using Refugees.Game.Entities;
using Refugees.Common;
using Refugees.Common.Abstract;
using UnityEngine;
using Refugees.Game.UI;
using Refugees.EditorAttributes;

public class AddEventPointAction : HighwayAction
{
    public AddEventPointAction()
    {

    }

    [EditInEditor]
    public SIntVector2 pointLocation { get; set; }

    [EditInEditor]
    public POINT_TYPE pointType { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        var world = Refugees.Game.RefugeesGame.GetWorld();

        if (world == null)
        {
            Refugees.Util.RDEBUG.LOG("World is null!!!");
            Done();
            return;
        }

        PointsManager manager = world.points;

        var point = new EventPoint();
        point.active = true;
        point.location = pointLocation;
        point.pointType = pointType;

        // No check is made for an existing point at this location, so adding twice at the same
        // spot leaves two points in the list.
        manager.points.Add(point);

        Done();
    }

    public override void OnSerialize(FastSerialization.SMAP map)
    {
        base.OnSerialize(map);
        map["pointLocation"] = pointLocation;
        // The point type is saved by its name and read back with FS_Utility.GetEnum.
        map.Strings["pointType"] = pointType.ToString();
    }

    public override void OnDeserialize(FastSerialization.SMAP map)
    {
        base.OnDeserialize(map);
        pointLocation = (SIntVector2)map["pointLocation"];
        pointType = FS_Utility.GetEnum<POINT_TYPE>(map, "pointType");
    }
}

public class RemoveEventPointAction : HighwayAction
{
    public RemoveEventPointAction()
    {

    }

    [EditInEditor]
    public SIntVector2 pointLocation { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        var world = Refugees.Game.RefugeesGame.GetWorld();

        if (world == null)
        {
            Refugees.Util.RDEBUG.LOG("World is null!!!");
            Done();
            return;
        }

        PointsManager manager = world.points;


        EventPoint point = manager.GetPointAt(pointLocation);

        manager.points.Remove(point);

        Done();
    }

    public override void OnSerialize(FastSerialization.SMAP map)
    {
        base.OnSerialize(map);
        map["pointLocation"] = pointLocation;
    }

    public override void OnDeserialize(FastSerialization.SMAP map)
    {
        base.OnDeserialize(map);
        pointLocation = (SIntVector2)map["pointLocation"];
    }
}
