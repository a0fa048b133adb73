/*
 * Base class for the stream formats. It keeps the map to fill or save and the stream to use, and
 * subclasses implement Read, Write and Close.
 */
using FastSerialization.Binary;
using FastSerialization.XML;
using System.IO;

namespace FastSerialization
{
    /// <summary>
    /// Serializer base-class.
    /// </summary>
    public abstract class FS_Serializer
    {
        public FS_Serializer(SMAP map, Stream stream)
        {
            m_map = map;
            m_stream = stream;
        }

        public abstract void Read();

        public abstract void Write();

        public abstract void Close();


        protected SMAP m_map;
        protected Stream m_stream;
    }
}
