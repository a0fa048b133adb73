/*
 * Static camp rules for a pawn group: rest, cook, hunt and explore, each with a Can check and an
 * action. Tuning values are public static fields whose defaults SetConfig passes by ref to a
 * ConfigMap. Each action fills an info struct, lets the group adjust it through its OnCamp hook,
 * applies the result to energy, pawns or items, and posts a game-mode event. Cooking picks food
 * with FitFoodCalories, which rewrites the list it receives, and hunting keeps a counter across
 * calls that lowers the chance of repeated hunts.
 */
using Refugees.Game.Entities;
using Refugees.Util;
using Refugees.Common.Types;
using UnityEngine;
using Refugees.Config;
using System.Collections.Generic;

namespace Refugees.Game {
	public static class  Camp {

    public static int restEnergyAmount = 25;
    public static int restStressAmount = 25;

    public static int cookConsumeCaloriesPerCharacter = 2;
    public static int cookEnergyConsumption = 30;

    public static int huntSuccessChance = 50;
    public static int huntAmountMin = 2;
    public static int huntAmountMax = 5;
    public static int huntEnergyCost = 30;

    /// <summary>
    /// Filled by SetConfig from the comma-separated "camp_huntItems" value; Hunt draws one random
    /// entry for each found item.
    /// </summary>
    public static string[] huntItems = null;
    /// <summary>
    /// Shared by every group and kept between calls; Hunt sets it back to 0 once it reaches
    /// hunt_reset_counter.
    /// </summary>
    private static int hunt_counter = 0;
    private static int hunt_reset_counter = 3;

    /// <summary>
    /// ValuesStorage key for the location of the last successful hunt, written by Hunt and read by
    /// CanHunt.
    /// </summary>
    public static string HUNT_LAST_LOCATION_ID = 
      "hunt_last_location";
    public static int hunt_location_distance_threshold = 4;

    public static int explorationRadius = 4;
    public static int explorationEnergyCost = 30;

    public static void SetConfig(ConfigMap config) {
      config.GetInt("camp_restEnergyAmount", ref restEnergyAmount);
      config.GetInt("camp_restStressAmount", ref restStressAmount);

      config.GetInt("camp_cookConsumeCaloriesPerCharacter",
        ref cookConsumeCaloriesPerCharacter);
      config.GetInt("camp_cookEnergyConsumption", ref cookEnergyConsumption);

      config.GetInt("camp_explorationRadius", ref explorationRadius);
      config.GetInt("camp_explorationEnergyConsumption", 
        ref explorationEnergyCost);

      config.GetInt("camp_huntSuccessChance", ref huntSuccessChance);
      config.GetInt("camp_huntAmountMin", ref huntAmountMin);
      config.GetInt("camp_huntAmountMax", ref huntAmountMax);
      config.GetInt("camp_huntEnergyCost", ref huntEnergyCost);
      string rawHuntItems = null;
      config.GetString("camp_huntItems", ref rawHuntItems);
      RDEBUG.ASSERT(rawHuntItems == null, 
        "Coudn't an item : huntItems {0}", rawHuntItems);
      // Splits on commas, passing the space character as the trim set.
      huntItems = rawHuntItems.SplitAndTrimBegingAndEnd(
        new[] {',' }, new [] {' ' });
      RDEBUG.ASSERT(huntItems.Length == 0, 
        "There is no items in huntItems line : huntItems {0}", rawHuntItems);
    }

		public static bool CanRest (PawnsGroup group) {
      return group.energy < group.energy.maxValue;
		}
    

    /// <summary>
    /// On return, tcamount is the target, pawn count times cookConsumeCaloriesPerCharacter after
    /// the OnCampCanCook hook, for example 3 pawns give 6, and camount is the hook's starting
    /// calories plus those of the chosen food.
    /// </summary>
    public static bool CanCook(PawnsGroup group, List<Item> consumedItems, 
      out int camount, out int tcamount) {
      tcamount = group.pawns.Count * cookConsumeCaloriesPerCharacter;
      camount = 0;
      group.OnCampCanCook(ref camount, ref tcamount);
      int startAmount = camount;
      var foodItems = group.inventory.GetAllItemsOfType(TAGS.FOOD);
      if(foodItems.Count == 0) {
        return false;
      }
      // The ascending pass adds items until the target is met or the food runs out; when it falls
      // short, consumedItems keeps every item it tried and false is returned.
      foodItems.Sort(new FoodItemComparer());
      for(int i = 0; camount < tcamount && i < foodItems.Count; i ++) {
        var foodItem = foodItems[i];
        camount += foodItem.properties.GetPropertyValue<int>(PROPERTIES.CALORIC_ID);
        consumedItems.Add(foodItem);
      }
      // Once the food is enough, the trial picks are discarded: FitFoodCalories fills only the
      // remaining gap and leaves its own picks in foodItems, which are then copied to
      // consumedItems.
      if(camount >= tcamount) {
        consumedItems.Clear();
        camount = startAmount + FitFoodCalories(foodItems, tcamount - startAmount);
        consumedItems.AddRange(foodItems);
      }
      return camount >= tcamount;
      
    }

    /// <summary>
    /// A group needs enough energy and a Distance2 from the last successful hunt location above
    /// hunt_location_distance_threshold, so it must move before hunting again.
    /// </summary>
    public static bool CanHunt(PawnsGroup group) {
      return group.energy >= huntEnergyCost &&
        IntVector2.Distance2(
          ValuesStorage.Main.GetIntVector2(HUNT_LAST_LOCATION_ID),
          group.woldLocation) > hunt_location_distance_threshold;
    }

    public static bool CanExplore(PawnsGroup group) {
      return group.energy >= explorationEnergyCost;
    }

    /// <summary>
    /// The OnCampRest hook may change both amounts before energy is added and every pawn's stress
    /// is lowered.
    /// </summary>
    public static void Rest(PawnsGroup group) {
      var info = new RestInfo();
      info.energyRestored = restEnergyAmount;
      info.stressRestored = restStressAmount;
      group.OnCampRest(ref info);
      group.energy += info.energyRestored;
      foreach(var pawn in group.pawns) {
        pawn.GetValue().stress.value -= info.stressRestored;
      }
      MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.CAMP_REST);
    }

    /// <summary>
    /// Greedy fit: each round takes the remaining item whose calories are closest to the gap still
    /// open, until the sum reaches targetCalories; ties keep the earlier item. foodItems is cleared
    /// and refilled with the picks. Example: target 6 with items of 2, 3 and 5 takes 5 (gap 1),
    /// then 2 over 3, and returns 7.
    /// </summary>
    private static int FitFoodCalories(List<Item> foodItems, int targetCalories) {
      List<Item> mixingItems = new List<Item>(foodItems);
      int res = 0;
      foodItems.Clear();
      while(res < targetCalories) {
        Item bestItem = null;
        int bestItemCalories = 0;
        int minDiff = targetCalories - res;
        int minAbsDiff = int.MaxValue;
        for(int j = 0; j < mixingItems.Count; j ++) {
          var foodItem = mixingItems[j];
          var itemCalories = foodItem.
            properties.GetPropertyValue<int>(PROPERTIES.CALORIC_ID);
          var bestAbsDifference = Mathf.Abs(
            minDiff - itemCalories);
          if(bestAbsDifference < minAbsDiff) {
            minAbsDiff = bestAbsDifference;
            bestItemCalories = itemCalories;
            bestItem = foodItem;
          }
        }
        res += bestItemCalories;
        foodItems.Add(bestItem);
        mixingItems.Remove(bestItem);
      }
      return res;
    }

    /// <summary>
    /// Cook makes its own food choice and ignores any CanCook result; the picked items leave the
    /// inventory and go into consume, every pawn's hunger is set to its maximum, and energy drops
    /// by the hooked cost.
    /// </summary>
    public static void Cook(PawnsGroup group, List<Item> consume) {
      CookInfo info;
      info = new CookInfo();
      info.energyConsumed = cookEnergyConsumption;
      info.targetCaloriesAmount = group.pawns.Count * cookConsumeCaloriesPerCharacter;
      var foodItems = group.inventory.GetAllItemsOfType(TAGS.FOOD);
      RDEBUG.ASSERT(foodItems.Count == 0,
        "No food items in inventory of group {0}!", group.InstanceID);
      group.OnCampCook(ref info);
      int camount = FitFoodCalories(foodItems, info.targetCaloriesAmount);

      foreach (var foodItem in foodItems) {
        group.inventory.TakeItem(foodItem);
        consume.Add(foodItem);
      }
      
      foreach(var pawn in group.pawns) {
        var hungerAttr = pawn.GetValue().hunger;
        hungerAttr.value = hungerAttr.maxValue;
      }
      group.energy -= info.energyConsumed;
      MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.CAMP_COOK);
    }

    /// <summary>
    /// The roll is successChance out of 100; on success Random.Range(minAmount, maxAmount) random
    /// huntItems are added and the location is stored for CanHunt. Energy is paid on both outcomes.
    /// </summary>
    public static void Hunt(PawnsGroup group, List<Item> foundItems) {
      RDEBUG.ASSERT(huntItems == null || huntItems.Length == 0,
        "No items found for hunt! Group : {0}", group.InstanceID);
      hunt_counter ++;
      HuntInfo info;
      info = new HuntInfo();
      info.foundItems = foundItems;
      info.minAmount = huntAmountMin;
      info.maxAmount = huntAmountMax;
      // The counter rises before this division and again after the hook: from 0 the first hunt
      // uses 50 / 1 = 50 and leaves 2, the next uses 50 / 3 = 16, reaches 4 and is reset to 0.
      info.successChance = huntSuccessChance / hunt_counter;
      info.energyCost = huntEnergyCost;
      group.OnCampHunt(ref info);
      hunt_counter ++;
      var success = Refugees.Common.Random.RandomChance(info.successChance, 100);
      if(success) {
        int amount = Refugees.Common.Random.Range(info.minAmount, 
          info.maxAmount);
        for(int i = 0; i < amount; i ++) {
          foundItems.Add(EntityManager.Instantiate<Item>(huntItems.GetRandom()));
        }
        ValuesStorage.Main.SetIntVector2(HUNT_LAST_LOCATION_ID,
          group.woldLocation);
      }
      group.energy -= info.energyCost;
      if(hunt_counter >= hunt_reset_counter) {
        hunt_counter = 0;
      }
      MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.CAMP_HUNT);
    }

    /// <summary>
    /// Reveals fog within the search radius, then marks each WorldGroupsRule controller on tiles in
    /// that radius as known; a missing map, rule system or rule returns early without the energy
    /// cost or the CAMP_EXPLORE event.
    /// </summary>
    public static void Explore(PawnsGroup group) {
      ExploreInfo info;
      info = new ExploreInfo();
      info.searchRadius = explorationRadius;
      info.energyCost = explorationEnergyCost;

      group.OnCampExplore(ref info);
      FogOfWar fow = FogOfWar.GetInstance();
      if(fow != null) {
        fow.ClearView(group.woldLocation, info.searchRadius, null);
        MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP,
          EVENTS.MAP_UPDATE);
      }
      var wold = RefugeesGame.GetWorld();
      if(wold.map == null) {
        return;
      }
      var ruleSystem = RefugeesGame.GetRules();
      if(ruleSystem == null) {
        return;
      }
      var wpgRule = ruleSystem.GetRule<WorldGroupsRule>();
      if(wpgRule == null) {
        return;
      }
      var tiles = wold.map.GetTilesInRadius(
        group.woldLocation, info.searchRadius);
      foreach(var tile in tiles) {
        if(tile == null) {
          continue;
        }
        var loc = tile.location;
        var controllers = wpgRule.GetControllersAt(loc);
        foreach(var controller in controllers) {
          controller.IsKnown = true;
        }
      }

      group.energy -= info.energyCost;
      MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP,
        EVENTS.CAMP_EXPLORE);
    }

    /// <summary>
    /// Sorts by calories for the trial pass in CanCook.
    /// </summary>
    private class FoodItemComparer : IComparer<Item> {

      public int Compare(Item x, Item y) {
        int xcal = x.properties.GetPropertyValue<int>(
          PROPERTIES.CALORIC_ID);
        int ycal = y.properties.GetPropertyValue<int>(
          PROPERTIES.CALORIC_ID);
        // Ascending by calories; equal calories compare as equal.
        return xcal.CompareTo(ycal);
      }
    }
	}
}
