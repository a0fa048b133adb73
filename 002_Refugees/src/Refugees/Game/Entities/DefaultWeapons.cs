/*
 * Creates one shared "hands" item through EntityManager when the class initialises;
 * Improve_Weapon_Action compares weapon dataIDs against it.
 */
namespace Refugees.Game.Entities
{
	public static class DefaultWeapons
	{
		#region Default Weapons
		public static readonly Item Hands = CreateHands();
		#endregion

		#region Init Helper Functions
		static Item CreateHands() {
			return EntityManager.Instantiate<Item>( "hands" );
		}
		#endregion
	}
}
