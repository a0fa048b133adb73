/*
 * Event IDs for weapon fire and hit, each created once as a static readonly value.
 */
using Refugees.Common.Events;

public static class WeaponActions {

    public static readonly EventID FIRE = EventID.New("weapon_fire");
    public static readonly EventID HIT = EventID.New("weapon_hit");
}
