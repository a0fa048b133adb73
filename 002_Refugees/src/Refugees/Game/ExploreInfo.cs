/*
 * Holds an exploration's search radius and energy cost as ints.
 */
using Refugees.Common.Types;
using Refugees.Game.Entities;

namespace Refugees.Game
{
    public struct ExploreInfo
    {
        public int searchRadius;
        public int energyCost;
    }

}
