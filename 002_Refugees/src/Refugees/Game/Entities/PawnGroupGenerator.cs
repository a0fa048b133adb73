/*
 * Builds an enemy pawn group at a map location from a settings struct. GeneratePawnGroup starts
 * from a copy of a template group or an empty one, picks a difficulty band, applies the group
 * type, then creates the requested number of pawns with a share of the band's health, a shuffled
 * avatar and a possibly empty weapon slot. It then adds items from PlayerItemsGenerator, sets the
 * location and registers the group with EntityManager. The avatar arrays are shared static state
 * that Preload fills and GeneratePawnGroup reads. The settings struct round-trips through
 * FastSerialization maps.
 */
using System.Collections.Generic;
using FastSerialization;
using Refugees.Common;
using Refugees.Common.Types;

namespace Refugees.Game.Entities
{
    public static class PawnGroupGenerator
    {
        #region Difficulty elements
        /// <summary>
        /// These three bands key both tables below, so a new band needs an entry in Weapons and in
        /// GroupHealth, or the dictionary lookups in GeneratePawnGroup fail.
        /// </summary>
        private static readonly Refugees.Common.Types.RangeU DifRange1 = new RangeU(0, 40);
        private static readonly Refugees.Common.Types.RangeU DifRange2 = new RangeU(40, 75);
        private static readonly Refugees.Common.Types.RangeU DifRange3 = new RangeU(75, ushort.MaxValue);
        /// <summary>
        /// A pawn draws one entry by random index, and a null entry means no weapon. Repeating null
        /// weights the draw toward unarmed pawns: the first band has six nulls and one bat among
        /// seven entries.
        /// </summary>
        static Dictionary<Refugees.Common.Types.RangeU, List<string>> Weapons = new Dictionary<RangeU, List<string>>()
        {
            {DifRange1, new List<string>(){null, null, null, null, null, null, "bat"}},
            {DifRange2, new List<string>(){null, null, null, null, "machinegun", "pistol", "pistol_03", "rifle"}},
            {DifRange3, new List<string>(){null, null, null, null, "machinegun", "pistol", "pistol_03", "rifle"}}
        };
        /// <summary>
        /// This is the health for the whole group. Each pawn gets a fresh roll from the range
        /// divided by the pawn count.
        /// </summary>
        static Dictionary<Refugees.Common.Types.RangeU, Refugees.Common.Types.Range> GroupHealth = new Dictionary<RangeU, Refugees.Common.Types.Range>()
        {
            {DifRange1, new Refugees.Common.Types.Range(100, 150)},
            {DifRange2, new Refugees.Common.Types.Range(200, 300)},
            {DifRange3, new Refugees.Common.Types.Range(300, 450)}
        };
        #endregion

        #region src
        /// <summary>
        /// These stay null until Preload runs. GeneratePawnGroup picks one array by group type and
        /// falls back to default_avatars.
        /// </summary>
        static SSPrite[] default_avatars;
        static SSPrite[] refugees_avatars;
        static SSPrite[] journalists_avatars;
        static SSPrite[] fanatics_avatars;
        static SSPrite[] marauders_avatars;
        static SSPrite[] red_light_avatars;
        static SSPrite[] soliders_avatars;
        #endregion

        private static bool preloaded = false;

        /// <summary>
        /// Looked up by the group type string, and only when settings.groupType is not empty. Other
        /// types keep the sprite the group already has.
        /// </summary>
        static Dictionary<string, SSPrite> groupSprites = new Dictionary<string, SSPrite>()
        {
        	{"refugees", new SSPrite("Sprites/UI/Icons/chip_refugees_icon_01")},
			{"journalists", new SSPrite("Sprites/UI/Icons/chip_journalists_icon")},
			{"marauders", new SSPrite("Sprites/UI/Icons/chip_marauders_icon")},
			{"soliders", new SSPrite("Sprites/UI/Icons/chip_Red_light_icon")},
        };

        public static void Preload()
        {
            default_avatars = new SSPrite[] {
                new SSPrite("Sprites/Characters/enemy_01"),
                new SSPrite("Sprites/Characters/enemy_02"),
                new SSPrite("Sprites/Characters/enemy_03"),
                new SSPrite("Sprites/Characters/enemy_04"),
                new SSPrite("Sprites/Characters/enemy_05"),
            };

            refugees_avatars = new SSPrite[] {
                new SSPrite("Sprites/Characters/enemy_refugees_character_01"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_02"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_03"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_04"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_05"),
            };
            journalists_avatars = new SSPrite[] {
                new SSPrite("Sprites/Characters/enemy_refugees_character_01"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_02"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_03"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_04"),
                new SSPrite("Sprites/Characters/enemy_refugees_character_05"),
            };
            marauders_avatars = new SSPrite[] {
                new SSPrite("Sprites/Characters/enemy_marauder_character_01"),
                new SSPrite("Sprites/Characters/enemy_marauder_character_02"),
                new SSPrite("Sprites/Characters/enemy_marauder_character_03"),
                new SSPrite("Sprites/Characters/enemy_marauder_character_04"),
                new SSPrite("Sprites/Characters/enemy_marauder_character_05"),
            };
            soliders_avatars = new SSPrite[] {
                new SSPrite("Sprites/Characters/enemy_military_character_01"),
                new SSPrite("Sprites/Characters/enemy_military_character_02"),
                new SSPrite("Sprites/Characters/enemy_military_character_03"),
                new SSPrite("Sprites/Characters/enemy_military_character_04"),
                new SSPrite("Sprites/Characters/enemy_military_character_05"),
            };
        }

        public static PawnsGroup GeneratePawnGroup(PawnsGroup player, PawnsGroupGeneratorSettings settings, Refugees.Common.Types.IntVector2 location)
        {
            // The avatar arrays must be filled before the sprite selection below reads them.
            if (!preloaded)
            {
                Preload();
            }
            PawnsGroup pawnGroup;
            // The loaded template is copied rather than used, so the stored template is not
            // changed. PawnsGroup.Copy also creates new instances of the template's pawns, and the
            // generated pawns are added after them.
            if (!string.IsNullOrEmpty(settings.templateID))
            {
                PawnsGroup pawnG = EntityManager.LoadEntity<PawnsGroup>(settings.templateID);
                pawnGroup = (PawnsGroup)pawnG.Copy();
            }
            else
            {
                pawnGroup = new PawnsGroup();
            }
            Refugees.Common.Types.RangeU difRange;
            // The bands are checked in order, so a difficulty that two bands accept goes to the
            // earlier one. Values at or above the last band's max also use it, and anything else
            // falls back to the first band.
            if (RangeUtil.IsInRange(DifRange1, settings.difficulty))
                difRange = DifRange1;
            else if (RangeUtil.IsInRange(DifRange2, settings.difficulty))
                difRange = DifRange2;
            else if (RangeUtil.IsInRange(DifRange3, settings.difficulty) || settings.difficulty >= DifRange3.max)
                difRange = DifRange3;
            else
                difRange = DifRange1;

            // The ID comes from the new object's hash code.
            pawnGroup.InstanceID = pawnGroup.GetHashCode().ToString();
            // With an empty type, nothing is written here. A type copied from the template can
            // still be read back at the property lookup below.
            if (!settings.groupType.IsEmpty())
        	{
        		pawnGroup.properties.AddProperty("group_type", settings.groupType);
        		pawnGroup.tags.AddTag(settings.groupType);
        		if (groupSprites.ContainsKey((string)settings.groupType))
        		{
        			pawnGroup.sprite = groupSprites[(string)settings.groupType];
        		}
        	}
            // A zero amount means a random count. The count also divides the health roll, so it
            // must not be zero when the loop runs.
            int amount = settings.amount != 0 ? settings.amount : Random.Range(1, 5);
            int pos = 0;
            List<Item> item4Player = PlayerItemsGenerator.FindWhatPlayerNeeds(settings.difficulty);
            var sprites = default_avatars;

            // The type is read from properties rather than from settings, so a type that comes
            // only from the template still picks matching avatars.
            Tag groupType = pawnGroup.properties.GetPropertyValue<Tag>("group_type");

            if (groupType == (Tag)"soliders")
                sprites = soliders_avatars;
            else if (groupType == (Tag)"marauders")
                sprites = marauders_avatars;
            else if (groupType == (Tag)"refugees")
                sprites = refugees_avatars;

            // This builds a shuffled copy by drawing at random and keeping a draw only if it is
            // not already placed. It repeats until every slot is filled, so pawns in one group get
            // different avatars.
            SSPrite[] rndSprites = new SSPrite[sprites.Length];
            for (int i = 0; i < sprites.Length;)
            {
                var rndSprite = sprites.GetRandom();
                bool noDuplicate = true;
                for (int j = 0; j < rndSprites.Length; j++)
                {
                    if (rndSprites[j] == rndSprite)
                    {
                        noDuplicate = false;
                        break;
                    }
                }
                if (noDuplicate)
                {
                    rndSprites[i] = rndSprite;
                    i++;
                }
            }

            sprites = rndSprites;

            while (pos < amount)
            {
                Pawn pawn = EntityManager.Instantiate<Pawn>("pawn_template");
                // Integer division: with a roll of 130 and amount 3, each pawn gets 43 health.
                int health = Refugees.Common.Types.RangeUtil.Random(GroupHealth[difRange]) / amount;
                pawn.health.maxLimit = health;
                pawn.health.maxValue = health;
                pawn.health.value = health;
                pawn.name = LocalizationManager.GetLText("enemy_1");

                pawn.sprite = sprites[pos];
                // The index runs over the band's whole list, null entries included. Only a
                // non-null ID creates a weapon item.
                int weaponIndex = Random.Range(0, Weapons[difRange].Count);
                string weaponID = Weapons[difRange][weaponIndex];
                if (!string.IsNullOrEmpty(weaponID))
                {
                    Item item = null;
                    item = EntityManager.Instantiate<Item>(Weapons[difRange][weaponIndex]);
                    pawn.weapon = item;
                }
              
                pawnGroup.AddPawn(pawn);
                pos++;
            }
            // These items go into the group inventory after all pawns are added, so they are
            // separate from the pawns' weapons.
            pawnGroup.inventory.AddItems(item4Player);

            pawnGroup.woldLocation.Value = location;
            // The group is registered only after it is fully built and placed.
            EntityManager.AddLoadedInstance(pawnGroup);
            return pawnGroup;
        }

        public struct PawnsGroupGeneratorSettings : IFSSerializable
        {
            /// <summary>
            /// Shared fields
            /// </summary>
            public string templateID;

            /// <summary>
            /// Random generation fields
            /// </summary>
            public int amount;
            public ushort difficulty;
            public Tag groupType;

            #region Serialization
            /// <summary>
            /// The keys here must match the ones OnDeserialize reads. The difficulty is stored in
            /// the Ints map and cast back to ushort on load.
            /// </summary>
            public void OnSerialize(SMAP map)
            {
                map.name = FS_Utility.GetFastSerializationTypeName(GetType());
                map.Strings["templateID"] = templateID;
                map.Ints["amount"] = amount;
                map.Ints["difficulty"] = difficulty;
                map["groupType"] = groupType; 
            }

            public void OnDeserialize(SMAP map)
            {
                templateID = map.Strings["templateID"];
                amount = map.Ints["amount"];
                difficulty = (ushort)map.Ints["difficulty"];
                groupType = (Tag)map["groupType"];
            }
            #endregion
        }
    }
}
