
/*
 * Passive item effect for camp exploring: it widens the explore info's search radius by half of
 * itself, so 10 becomes 15, and logs the radius before and after; other event types pass through
 * untouched.
 */
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using Refugees.Util;
using EVENTS = Refugees.Game.EVENTS;

[HelpWindowItem("Passive Item's skills", "Increases incoming search radius")]
public class Exploration_Radius_Increaser : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.CAMP_EXPLORE)
            return;

        ExploreInfo exploreInfo = cast_obj<ExploreInfo>(value);

        RDEBUG.LOG("Exploration original search radius {0}", exploreInfo.searchRadius);

        exploreInfo.searchRadius += exploreInfo.searchRadius / 2;

        RDEBUG.LOG("Exploration original new radius after Exploration_Radius_Increaser applied {0}", exploreInfo.searchRadius);

        value = cast_obj<T>(exploreInfo); 
    }
}
