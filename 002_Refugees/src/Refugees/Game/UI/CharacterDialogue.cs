/*
 * Holds one dialogue line, a sprite and a localized text, and writes both into an SMAP under the
 * keys "sprite" and "text" so they can be read back by key with casts on load.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;

namespace Refugees.Game.UI
{
	public class CharacterDialogue : IFSSerializable
	{
		public CharacterDialogue()
		{

		}

		/// <summary>
		/// Wraps the raw sprite in a new SSpriteProperty, because the property, not the bare
		/// sprite, is what gets edited and serialized.
		/// </summary>
		public CharacterDialogue(SSPrite sprite, LText text)
		{
			this.sprite = new SSpriteProperty();
			this.sprite.Sprite = sprite;
			this.text = text;
		}

		[EditInEditor]
		public SSpriteProperty sprite { get; set; }

		[EditInEditor]
		public LText text { get; set; }

		public void OnSerialize( SMAP map )
		{
			map.name = FS_Utility.GetFastSerializationTypeName(GetType());
			map["sprite"] = sprite;
			map["text"] = text;
		}

		public void OnDeserialize( SMAP map )
		{
			sprite = (SSpriteProperty)map["sprite"];
			text = (LText)map["text"];
		}
	}
}
