using System.Collections.Generic;
using FastSerialization;
using Refugees.Common.Types;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// The event points of one world, saved with it.
    /// </summary>
    public class PointsManager : IFSSerializable
    {
        public List<EventPoint> points = new List<EventPoint>();

        public PointsManager() { }

        /// <summary>
        /// Null when no point has this id.
        /// </summary>
        public EventPoint GetPoint(int id)
        {
            foreach (EventPoint point in points)
            {
                if (point.GetID() == id)
                {
                    return point;
                }
            }

            return null;
        }

        /// <summary>
        /// The first point at the location, or null.
        /// </summary>
        public EventPoint GetPointAt(IntVector2 location)
        {
            foreach (EventPoint point in points)
            {
                if (point.location == location)
                {
                    return point;
                }
            }

            return null;
        }

        public List<EventPoint> GetPoints() { return points; }

        public void OnSerialize(SMAP map)
        {
            map["points"] = points.ToFS_SerializationList();
        }

        public void OnDeserialize(SMAP map)
        {
            points = map.GetObjAs<FS_SerializationList<EventPoint>>("points");
        }
    }
}
