/*
 * Builds test pawns from SM text templates, with every stat at 50 of 100, and checks perks in two
 * ways. First, that instances get their own perk objects and keep them through a save written and
 * read with SM_Serializer. Second, that each hook family shifts one game computation for a pawn
 * with the perk against a pawn without it. Template, New, Group and NewItem make the entities, and
 * Read and Write convert between SM bytes and maps. Each hook test wraps its computation in a
 * local function and calls it once per pawn variant, so only the perks differ. The test that
 * enters a game resets RefugeesGame and reloads the menu in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FastSerialization;
using FastSerialization.SM;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;
using Refugees.Host;
using UnityEngine.SceneManagement;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// Perks: pawns get them from their templates and keep them through a save; each hook
    /// family changes what the game computes, for a pawn with the perk against one without.
    /// </summary>
    [FromMainMenu]
    public class PerkTests
    {
        #region Helpers

        /// <summary>A pawn template in the SM text format: every stat 50 of 100, the given perks.</summary>
        static Pawn Template(params string[] perks)
        {
            // The header gives a blank instanceID and a name map; every "#map" opens a child map
            // that a lone "#" closes, and lines end in \r\n.
            var sm = new StringBuilder("#s dataID perk_test_pawn\r\n#s instanceID \r\n#map name LText\r\n#s m_text Tester\r\n#\r\n");
            // Six stat maps, each holding min 0, max 100 and value 50, so a 10 point loss reads
            // back as 40.
            foreach (var stat in new[] { "health", "stress", "hunger", "attack", "agility", "defense" })
                sm.Append("#map " + stat + " \r\n#i minValue 0\r\n#i maxValue 100\r\n#i value 50\r\n#\r\n");
            sm.Append("#map perks \r\n");
            // Each perk becomes an empty child map item_0, item_1 and so on, keyed by its type
            // name; with no perks the list map is still written, empty.
            for (int i = 0; i < perks.Length; i++)
                sm.Append("#map item_" + i + " " + perks[i] + "\r\n#\r\n");
            // Closes the perks map opened above.
            sm.Append("#\r\n");

            // The template is only deserialized, not instantiated, so its perks stay unbound; the
            // first test asserts their pawn is null.
            var template = new Pawn();
            template.OnDeserialize(Read(Encoding.UTF8.GetBytes(sm.ToString())));
            return template;
        }

        /// <summary>
        /// A fresh template per call, so no two test pawns share template perk objects.
        /// </summary>
        static Pawn New(params string[] perks) { return EntityManager.Instantiate(Template(perks)); }

        static PawnsGroup Group(params Pawn[] pawns)
        {
            var group = EntityManager.Instantiate(new PawnsGroup());
            foreach (var pawn in pawns) group.AddPawn(pawn);
            return group;
        }

        static Item NewItem(Tag type, params Property[] properties)
        {
            // A 1 by 1 item with max amount 1 that carries only the given properties.
            return EntityManager.Instantiate(new Item { itemType = type, width = 1, height = 1, maxAmount = 1, properties = new Properties(properties) });
        }

        static SMAP Read(byte[] bytes)
        {
            var map = new SMAP();
            new SM_Serializer(map, new MemoryStream(bytes)).Read();
            return map;
        }

        /// <summary>
        /// The map from FS_Utility.ToMap is written to memory; the bytes returned are what Read
        /// takes back.
        /// </summary>
        static byte[] Write(IFSSerializable obj)
        {
            var stream = new MemoryStream();
            new SM_Serializer(FS_Utility.ToMap(obj), stream).Write();
            return stream.ToArray();
        }

        #endregion Helpers

        #region Template and save

        [Fact]
        public void PawnsFromATemplateGetTheirOwnActivePerks()
        {
            var template = Template("HunterPerk", "FarsightedPerk");
            // Two instances from one template: each must get its own perk objects, in template
            // order, pointing back to that instance.
            var a = EntityManager.Instantiate(template);
            var b = EntityManager.Instantiate(template);

            Assert.Equal(new[] { typeof(HunterPerk), typeof(FarsightedPerk) }, a.perks.Select(p => p.GetType()));
            Assert.All(a.perks, p => Assert.Same(a, p.pawn));
            Assert.All(b.perks, p => Assert.Same(b, p.pawn));
            Assert.Null(template.perks[0].pawn);
        }

        [Fact]
        public void ASavedPawnComesBackWithItsPerksActivatedOnceBySetGame()
        {
            GameFixture.Boot();
            Pawn template = Template("PsychologistPerk", "WellFedPerk");
            // Default items are set so the round trip can compare GetInitializedDefaultItems
            // before and after.
            template.defaultItems = new[] { "bandage" };
            var pawn = EntityManager.Instantiate(template);
            var mate = New();
            var group = Group(pawn, mate);
            pawn.TakeHunger(new HungerChangeInfo(10)); // WellFed drops every other hunger loss: this one

            // What SaveGame writes and LoadGameSave reads; LoadGame clears the old game first.
            byte[] save = Write(new GameSession { m_pawns = new[] { pawn, mate }, m_groups = new[] { group } });
            // The instances are deleted before reading, so the loaded session has to bring them
            // back under the same instance IDs that GetInstance looks up.
            foreach (var entity in new Refugees.Entities.Entity[] { pawn, mate, group }) EntityManager.DeleteInstance(entity);
            var loaded = new GameSession();
            loaded.OnDeserialize(Read(save));

            try
            {
                // The 45 below shows the psychologist listener is registered once; a second
                // registration would take stress down to 40.
                RefugeesGame.SetGame(loaded);
                var back = EntityManager.GetInstance<Pawn>(pawn.InstanceID);
                var mateBack = EntityManager.GetInstance<Pawn>(mate.InstanceID);

                Assert.Equal(new[] { typeof(PsychologistPerk), typeof(WellFedPerk) }, back.perks.Select(p => p.GetType()));
                // The mate has no perks of its own, yet the stress check below expects it to lose
                // 5 as well.
                Assert.Empty(mateBack.perks);
                Assert.Equal(pawn.GetInitializedDefaultItems(), back.GetInitializedDefaultItems());

                // The psychologist listens again, once: a move takes 5 stress from each pawn.
                MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.GAME_MOVE);
                Assert.Equal(45, (int)back.stress);
                Assert.Equal(45, (int)mateBack.stress);

                // WellFed's count went on through the save: this loss passes.
                back.TakeHunger(new HungerChangeInfo(10));
                // The first 10 point loss before the save was skipped (hunger stays 50); this
                // second one applies, 50 minus 10 is 40.
                Assert.Equal(40, (int)back.hunger);
            }
            finally
            {
                RefugeesGame.Reset();
                SceneManager.LoadScene("MainMenu"); // back to the menu, as after a game, not to the World_0 SetGame asked for
            }
        }

        [Fact]
        public void ANewGamesPawnsActWithThePerksOfTheirData()
        {
            PawnsGroup group = GameFixture.StartGame();
            // Stress is set to 50 through the command line, so the 5 point drop shows as 45; the
            // two clicks on tile 2x1 move the group there.
            Program.Play("player set stress 50");
            Program.Play("@click tile_2x1");
            Program.Play("@click tile_2x1");
            // Waits up to 10 seconds for woldLocation to reach (2, 1) before checking.
            GameFixture.WaitUntil(() => (IntVector2)group.woldLocation == new IntVector2(2, 1), 10f);

            // Adam's psychologist (Data/Pawns/Adam) takes 5 stress from each pawn on the move.
            Assert.All(group.GetPawns(), p => Assert.Equal(45, (int)p.stress));
        }

        #endregion Template and save

        #region Hooks

        [Fact]
        public void CookPerkMakesCampCookingEatLess()
        {
            // Every food item carries 1 calorie, so the number of items eaten is the calories
            // eaten.
            Func<Pawn, int> caloriesEaten = cook =>
            {
                var group = Group(cook, New());
                // Stocks twice the per-character amount, enough for both pawns of the group.
                for (int i = 0; i < 2 * Camp.cookConsumeCaloriesPerCharacter; i++)
                    group.inventory.AddItem(NewItem(TAGS.FOOD, new Property(PROPERTIES.CALORIC_ID, 1)));
                var eaten = new List<Item>();
                Camp.Cook(group, eaten);
                return eaten.Count;
            };

            Assert.Equal(2 * Camp.cookConsumeCaloriesPerCharacter, caloriesEaten(New()));
            // With a cook the two-pawn group is expected to eat 2 fewer: if the per-character
            // amount were 5, that is 10 without the perk and 8 with it.
            Assert.Equal(2 * Camp.cookConsumeCaloriesPerCharacter - 2, caloriesEaten(New("CookPerk")));
        }

        [Fact]
        public void ShooterPerkRaisesAndUnbreakablePerkLowersBattleDamage()
        {
            Func<Pawn, Pawn, int> hit = (attacker, target) =>
            {
                // A firearm with max damage 10, so a full hit on a plain target costs 10 health.
                attacker.weapon = NewItem(TAGS.WEAPON, new Property(PROPERTIES.WEAPON_MAX_DAMAGE_ID, 10), new Property(PROPERTIES.WEAPON_TYPE_ID, WEAPON_TYPE.FIREARM));
                var runner = new ScenarioRunner();
                // Both controllers share one runner, and each behaviour is linked back to its
                // controller before Attack.
                var from = new BattlepawnController { runner = runner, pawn = attacker, behaviour = new PlayerPawnBehaviour() };
                var to = new BattlepawnController { runner = runner, pawn = target, behaviour = new AIBattlePawnBehaviour() };
                from.behaviour.controller = from;
                to.behaviour.controller = to;
                from.targetEnemy = to;
                from.attack = CONSTANTS.PAWN_MAX_ABILITY + CONSTANTS.BATTLE_SPOT_MAX_ABILITY; // full weapon damage
                from.Attack();
                // Target health starts at 50, so the damage is 50 minus what is left.
                return 50 - target.health;
            };

            Assert.Equal(10, hit(New(), New()));
            // Shooter raises the 10 point hit to 15, Unbreakable on the target lowers it to 5.
            Assert.Equal(15, hit(New("ShooterPerk"), New()));
            Assert.Equal(5, hit(New(), New("UnbreakablePerk")));
        }

        [Fact]
        public void CritAndDamageBoostItemsRaiseTheHitsOfTheirWeaponsOnly()
        {
            Pawn attacker = New();
            attacker.weapon = EntityManager.Instantiate<Item>("bat");
            Func<Item_Passive_Action, string, WeaponHit> boosted = (boost, type) =>
            {
                // The hit starts at (40, 20); each boost item carries 25 in the property it reads.
                var info = new DamageInfo { from = new BattlepawnController { pawn = attacker }, hit = new WeaponHit(40, 20) };
                boost.Apply(NewItem(TAGS.WEAPON, new Property(type, 25)), null, type, ref info);
                return info.hit;
            };

            // The expected values match a 25 percent raise of one field only: crit 20 to 25,
            // damage 40 to 50.
            Assert.Equal(new WeaponHit(40, 25), boosted(new Crit_Boost { weaponIDs = new[] { "bat" } }, PROPERTIES.CRIT_DAMAGE_ID));
            Assert.Equal(new WeaponHit(50, 20), boosted(new Damage_Boost { weaponIDs = new[] { "bat" } }, PROPERTIES.DAMAGE_ID));
            // The boost lists only "rifle" while the attacker holds "bat", so the hit stays as it
            // was.
            Assert.Equal(new WeaponHit(40, 20), boosted(new Damage_Boost { weaponIDs = new[] { "rifle" } }, PROPERTIES.DAMAGE_ID));
        }

        [Fact]
        public void BuyerAndSellerPerksChangeTradePrices()
        {
            var item = NewItem(TAGS.FOOD, new Property(PROPERTIES.COST_ID, 40));

            // Buying at cost 40: 40 plain, 36 with BuyerPerk (a tenth off); selling: 20 plain
            // (half the cost), 21 with SellerPerk.
            Assert.Equal(40, Trading.GetBuyCost(Group(New()), null, item));
            Assert.Equal(36, Trading.GetBuyCost(Group(New("BuyerPerk")), null, item));
            Assert.Equal(20, Trading.GetSellCost(Group(New()), null, item));
            Assert.Equal(21, Trading.GetSellCost(Group(New("SellerPerk")), null, item));
        }

        [Fact]
        public void FarsightedPerkWidensTheGroupsViewRadius()
        {
            // Two plain pawns see 3 tiles; one farsighted pawn widens the whole group to 5.
            Assert.Equal(3, Group(New(), New()).GetViewRadius());
            Assert.Equal(5, Group(New("FarsightedPerk"), New()).GetViewRadius());
        }

        [Fact]
        public void WellFedPerkSkipsHungerAndPanicPerkSpreadsStress()
        {
            var fed = New("WellFedPerk");
            var plain = New();
            for (int i = 0; i < 2; i++)
            {
                fed.TakeHunger(new HungerChangeInfo(10));
                plain.TakeHunger(new HungerChangeInfo(10));
            }
            // Over two 10 point losses the fed pawn skips one (50 to 40) while the plain pawn
            // takes both (50 to 30).
            Assert.Equal(40, (int)fed.hunger);
            Assert.Equal(30, (int)plain.hunger);

            var calm = New();
            var calmMate = New();
            Group(calm, calmMate);
            calm.AddStress(new StressChangeInfo(10));
            // Without PanicPerk, one pawn's stress leaves its mate at 50.
            Assert.Equal(50, (int)calmMate.stress);

            // Two panicking pawns: the spread stress does not spread back.
            var panicky = New("PanicPerk");
            var panickyMate = New("PanicPerk");
            Group(panicky, panickyMate);
            panicky.AddStress(new StressChangeInfo(10));
            Assert.Equal(60, (int)panicky.stress);
            // The stressed pawn ends at 60 and its mate gains 2; if the spread came back, the
            // first pawn would be above 60.
            Assert.Equal(52, (int)panickyMate.stress);
        }

        #endregion Hooks
    }
}
