using FastSerialization;
using UnityEngine;
using Refugees.Common.Abstract;
using System.Xml.Serialization;
using Refugees.EditorAttributes;
using Refugees.Common.Types;



namespace Refugees.Common.Types
{
    /// <summary>
    /// Sprite property, it's just a path to sprite
    /// </summary>
    public sealed class SSpriteProperty : SStringProperty
    {
        /// <summary>
        /// Backing object reused by GetSSprite, so every read of Sprite hands out the same SSPrite
        /// instance while the path stays the same.
        /// </summary>
        private SSPrite m_sprite;

        public SSpriteProperty() : base()
        {
            this.m_sprite = new SSPrite();
        }

        public SSpriteProperty(SSPrite sprite)
        {
            this.Sprite = sprite;
        }

        [EditInEditor]
        public SSPrite Sprite
        {
            get
            {
                return this.GetSSprite();
            }
            set
            {
                // A null sprite clears the path to null instead of keeping the old one.
                if (value != null)
                    this.Value = value.spritePath;
                else
                    this.Value = null;
            }
        }

        /// <summary>
        /// The stored string Value is the single source of truth; the cached SSPrite is replaced
        /// when its path differs, so edits made through a returned SSPrite are lost on the next
        /// read.
        /// </summary>
        public SSPrite GetSSprite()
        {
            if (this.m_sprite == null || this.m_sprite.spritePath != this.Value)
                this.m_sprite = new SSPrite();

            this.m_sprite.spritePath = this.Value;
            return this.m_sprite;
        }
    }
}
