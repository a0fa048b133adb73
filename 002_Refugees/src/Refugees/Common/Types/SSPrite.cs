/*
 * Wraps a Unity Sprite that is identified by a resources path. The sprite is loaded from the
 * "ResourcesLib" library on the first read of the sprite property and kept in m_sprite, and the
 * implicit conversion lets an SSPrite stand wherever a Sprite is expected. Only the path is
 * persisted, through XML or FastSerialization, so an instance built from a Sprite alone has no
 * path to save.
 */
using FastSerialization;
using System.Xml;
using Refugees.EditorAttributes;
using UnityEngine;
using System.Xml.Serialization;
using Refugees.Common.Abstract;
using Refugees.Common.Types;
using System.Xml.Schema;

namespace Refugees.Common.Types
{
    public class SSPrite : IFSSerializable, DataPrototype
    {
        private Sprite m_sprite;  // кэшируем спрайт, чтобы не дергать каждый раз ресурс

        public SSPrite()
        {
        }
        /// <summary>
        /// The path stays null here, so this instance saves no path even though sprite returns the
        /// given object.
        /// </summary>
        public SSPrite(Sprite sprite)
        {
            this.m_sprite = sprite;
        }
        public SSPrite(string path)
        {
            this.spritePath = path;
        }

        #region DataPrototype
        [Image("ResourcesLib")]
        [EditInEditor]
        public string spritePath
        {
            get;
            set;
        }

        public Sprite sprite
        {
            get
            {

                // Loads only while nothing is cached, so changing spritePath after the first load
                // keeps returning the old sprite.
                if (this.m_sprite == null)
                    this.m_sprite = ResourcesLibrary.LoadSprite("ResourcesLib", this.spritePath);

                return this.m_sprite;
            }
        }

        public string dataID
        {
            get
            {
                return null;
            }
            set
            {

            }
        }



        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Reads until the reader is exhausted, so if several spritePath elements appear the
            // last one wins.
            while (reader.Read())
            {
                if (reader.IsElement("spritePath"))
                {
                    // Steps from the element onto its text content, whose Value is the path.
                    reader.Read();
                    this.spritePath = reader.Value;
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // A null path writes nothing, so ReadXml then leaves spritePath unset.
            if (this.spritePath != null)
                writer.WriteAttributeAsElement("spritePath", this.spritePath);
        }

        #endregion // DataPrototype


        public static Sprite[] ToUnitySprites(SSPrite[] sprites)
        {
            if (sprites == null)
                return null;

            Sprite[] ret = new Sprite[sprites.Length];
            for (int i = 0; i < sprites.Length; ++i)
            {
                // Each entry goes through the implicit operator, which loads its sprite now and
                // maps null entries to null.
                ret[i] = sprites[i];
            }
            return ret;
        }

        // ------------ Serialization -----------
        public void OnSerialize(SMAP map)
        {
            map.Strings["spritePath"] = this.spritePath;
        }

        public void OnDeserialize(SMAP map)
        {
            this.spritePath = map.Strings["spritePath"];
        }

        public static implicit operator Sprite(SSPrite sprite)
        {
            if (sprite == null)
                return null;
            return sprite.sprite;
        }
    }
}
