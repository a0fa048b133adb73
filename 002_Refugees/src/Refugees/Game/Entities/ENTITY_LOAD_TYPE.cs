/*
 * Three places an entity can be loaded from: resources, library or external.
 */
namespace Refugees.Game.Entities
{
    public enum ENTITY_LOAD_TYPE
    {
        RESOURCES,
        LIBRARY,
        EXTERNAL
    }
}
