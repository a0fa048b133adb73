/*
 * Shared string constants for game parameters; one also carries a help window entry attribute.
 */
using Refugees.EditorAttributes;

namespace Refugees.Game
{
    public static class PARAMETERS
    {
        [HelpWindowItem("Parameters", "PAWNS_GROUP_KNOWN_ID = known")]
        public const string PAWNS_GROUP_KNOWN_ID = "known";

        public const string QUEST_ON = "on_quest";
    }

}
