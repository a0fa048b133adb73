/*
 * Tracks which battle pawns occupy one position on the battle map and holds that position's
 * editable stats and rectangle. Occupancy is kept per group in a dictionary of sets, so each
 * side's capacity is counted apart. Fill and Free keep the controller's own spot reference in step
 * with that dictionary. Serialization writes only the editable values and the rectangle, so
 * occupancy is never saved and always starts empty after loading.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace Refugees.Game.TextBattle {
    public class BattleSpot : IFSSerializable {
        /// <summary>
        /// Keyed by controller.group. Each set holds that group's occupants, so re-adding the same
        /// controller does not raise the count.
        /// </summary>
        private Dictionary<int, HashSet<BattlepawnController>> pawns = new Dictionary<int, HashSet<BattlepawnController>>();

        public BattleSpot() { }
        /// <summary>
        /// The visibility argument is stored in agility. The attack and defense stats are left at
        /// zero.
        /// </summary>
        public BattleSpot(string name, bool available = true, int visibility = 100, int maxPawns = 2) {
            this.name = name;
            this.available = available;
            this.agility = visibility;
            this.maxPawns = maxPawns;
        }

        [EditInEditor]
        public string name { get; set; }

        [EditInEditor]
        public bool available { get; set; }

        [EditInEditor]
        public int agility { get; set; }

        [EditInEditor]
        public int attack { get; set; }

        [EditInEditor]
        public int defense { get; set; }

        [EditInEditor]
        public int maxPawns { get; set; }

        [EditInEditor]
        public Rect shapeRect { get; set; }

        /// <summary>
        /// Creates the group's set on first use. Fill does not compare against maxPawns; IsFree is
        /// the separate capacity check. After the call the controller points back at this spot.
        /// </summary>
        public void Fill(BattlepawnController controller) {
            if (!pawns.ContainsKey(controller.group))
                pawns.Add(controller.group, new HashSet<BattlepawnController>());
            pawns[controller.group].Add(controller);
            controller.spot = this;
        }

        /// <summary>
        /// Clears controller.spot only if it still points here, so freeing from an old spot after a
        /// move to another spot leaves the new link intact.
        /// </summary>
        public void Free(BattlepawnController controller) {
            if (!pawns.ContainsKey(controller.group))
                return;
            pawns[controller.group].Remove(controller);
            if (controller.spot == this)
                controller.spot = null;
        }

        /// <summary>
        /// A group with no set yet counts as free. Otherwise the spot is free while the count is
        /// below maxPawns, e.g. 1 of 2.
        /// </summary>
        public bool IsFree(BattlepawnController c) {
            if (!pawns.ContainsKey(c.group))
                return true;
            return pawns[c.group].Count < maxPawns;
        }

        public bool Contains(BattlepawnController c) {
            if (!pawns.ContainsKey(c.group))
                return false;
            return pawns[c.group].Contains(c);
        }

        public int GetAmount(int group) {
            if (!pawns.ContainsKey(group))
                return 0;
            return pawns[group].Count;
        }

        public Rect GetRect() {
            return shapeRect;
        }

        public void OnSerialize(SMAP map) {
            map.name = FS_Utility.GetFastSerializationTypeName(GetType());
            map.Strings["name"] = name;
            map.Bools["available"] = available;
            map.Ints["agility"] = agility;
            map.Ints["attack"] = attack;
            map.Ints["defense"] = defense;
            map.Ints["maxPawns"] = maxPawns;
            // The rectangle is written as a nested map with x, y, w and h floats. OnDeserialize
            // reads back the same four keys.
            SMAP smap = new SMAP();
            smap.name = "Rect";
            smap.Floats["x"] = shapeRect.x;
            smap.Floats["y"] = shapeRect.y;
            smap.Floats["w"] = shapeRect.width;
            smap.Floats["h"] = shapeRect.height;
            map.Objects["shapeRect"] = smap;
        }

        public void OnDeserialize(SMAP map) {
            name = map.Strings["name"];
            available = map.Bools["available"];
            agility = map.Ints["agility"];
            attack = map.Ints["attack"];
            defense = map.Ints["defense"];
            maxPawns = map.Ints["maxPawns"];
            var smap = map.Objects["shapeRect"];
            var rect = new Rect();
            rect.x = smap.Floats["x"];
            rect.y = smap.Floats["y"];
            rect.width = smap.Floats["w"];
            rect.height = smap.Floats["h"];
            shapeRect = rect;
        }
    }
}
