/*
 * Holds the world-level save data: map info, map marks and points, written to and read from the
 * SMAP under "map", "marks" and "points". Marks can be looked up by location or by ID.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using Refugees.Util;
using System.Collections.Generic;

namespace Refugees.Game
{
    public class World : IFSSerializable
    {
        public MapInfo map;
        /// <summary>
        /// Not part of serialization, and the constructor leaves it null.
        /// </summary>
        public WorldConqueror conquere;
        public List<MapMark> marks;
        public PointsManager points;

        public World()
        {
            this.map = new MapInfo();
            this.points = new PointsManager();
            this.marks = new List<MapMark>();
        }

        public MapMark GetMarkAt(IntVector2 location)
        {
            // Linear scan that returns the first mark at the location, or null; GetMark does the
            // same by ID.
            for (int i = 0; i < this.marks.Count; i ++)
            {
                if (this.marks[i].location == location)
                {
                    return this.marks[i];
                }
            }

            return null;
        }

        public MapMark GetMark(int id)
        {
            foreach (MapMark mark in marks)
            {
                if (mark.GetID() == id)
                {
                    return mark;
                }
            }

            return null;
        }

        public void OnSerialize(SMAP map)
        {
            map["map"] = this.map;
            map["marks"] = FS_Utility.ToFS_SerializationList<MapMark>(this.marks);
            map["points"] = this.points;
        }

        public void OnDeserialize(SMAP map)
        {
            this.map = (MapInfo)map["map"];
            // Marks go through an FS_SerializationList wrapper on both write and read.
            this.marks = FS_Utility.GetObjAs<FS_SerializationList<MapMark>>(map, "marks");
            this.points =  (PointsManager) map["points"];
        }
    }
}
