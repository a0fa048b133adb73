/*
 * Holds the energy and stress restored by resting.
 */
namespace Refugees.Game
{
    public struct RestInfo
    {
        public int energyRestored;
        public int stressRestored;
    }


}
