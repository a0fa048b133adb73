/*
 * Writes a SMAP as UTF-8 text lines of type, key and value separated by spaces and ended by CRLF,
 * and reads them back. A nested map is a #map line whose value is the map's name, then the map's
 * own lines, then a line holding only #. The root loads the whole stream into one byte array.
 * Child serializers read nested maps from that shared array and hand their end position back.
 */
using FastSerialization;
using FastSerialization.XML;
using System;
using System.IO;
using System.Text;

namespace FastSerialization.SM
{
    public class SM_Serializer : FS_Serializer
    {
        public SM_Serializer(SMAP map, Stream stream)
            :
            base(map, stream)
        {

        }

        #region Binary Constants
        /// <summary>
        /// Read checks for the closing line with SERIALIZATION_TYPE_TOKEN while Write emits
        /// SERIALIZATION_BREAK_TOKEN, so the two must keep the same text.
        /// </summary>
        public const string SERIALIZATION_TYPE_TOKEN = "#";
        public const string SERIALIZATION_MAP_TOKEN = "#map";
        public const string SERIALIZATION_FLOAT_TOKEN = "#f";
        public const string SERIALIZATION_INT_TOKEN = "#i";
        public const string SERIALIZATION_BOOL_TOKEN = "#b";
        public const string SERIALIZATION_STRING_TOKEN = "#s";
        public const string SERIALIZATION_BREAK_TOKEN = "#";
        public const string SERIALIZATION_NULL_TOKEN = "null";
        #endregion

        static readonly byte[] skip_bytes = Encoding.UTF8.GetBytes(" ");
        static readonly byte[] new_line_bytes = Encoding.UTF8.GetBytes("\r\n");

        /// <summary>
        /// Next unread index in m_bytes, handed between parent and child serializers.
        /// </summary>
        private int m_position;

        private byte[] m_bytes;

        /// <summary>
        /// Only the root fills m_bytes from the stream, and only a non-root serializer treats a #
        /// line as the end of its map.
        /// </summary>
        bool m_isRoot = true;

        /// <summary>
        /// Compares rhs.Length bytes of the buffer starting at loffset with rhs. A negative offset,
        /// meaning fewer bytes than the separator have been scanned, gives false.
        /// </summary>
        bool BufferEndsWith(int loffset, byte[] rhs)
        {
            bool flag = true;
            if (m_bytes.Length < rhs.Length)
            {
                flag = false;
                return flag;
            }
            if (loffset < 0)
            {
                flag = false;
                return flag;
            }
            for (int i = 0; i < rhs.Length; i++)
            {
                if (m_bytes[i + loffset] != rhs[i])
                {
                    flag = false;
                    break;
                }
            }

            return flag;
        }

        void TrimBuffer(byte[] bytes, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                bytes[i] = 0;
            }
        }

        /// <summary>
        /// Scans forward from m_position until one of the separators ends at the current byte,
        /// returns the number of bytes before it and leaves m_position just after it; it returns -1
        /// if the buffer ends first. Example on "#i a 5" CRLF from 0: the space at index 2 gives
        /// count 2 (#i) and position 3. The space at 4 gives 1 (a) and position 5. The LF at 7
        /// completes CRLF, giving 1 (5) and position 8.
        /// </summary>
        int ReadBytesUntil(params byte[][] separators)
        {
            int fromOffset = m_position;
            int count = -1;
            while (m_position < m_bytes.Length)
            {
                bool break_loop = false;
                for (int i = 0; i < separators.Length; i++)
                {
                    byte[] rhs = separators[i];
                    if (BufferEndsWith(m_position + 1 - rhs.Length, rhs))
                    {
                        count = m_position - fromOffset - rhs.Length + 1;
                        m_position++;
                        break_loop = true;
                        break;
                    }
                }
                if (break_loop)
                {
                    break;
                }
                m_position++;
            }
            return count;
        }

        string BinaryToString(int index, int length)
        {
            return Encoding.UTF8.GetString(m_bytes, index, length).TrimEnd(new char[1]);
        }

        public override void Read()
        {
            if (m_isRoot)
            {
                // The stream must report its Length, and the content is read with a single Read
                // call starting at offset 0.
                m_bytes = new byte[m_stream.Length];
                m_stream.Read(m_bytes, m_position, m_bytes.Length);
            }
            while (m_position < m_bytes.Length)
            {
                // The type token also stops at a line break, so a closing # line, which has no
                // space, is read whole.
                string type = BinaryToString(m_position, this.ReadBytesUntil(skip_bytes, new_line_bytes));
                if (!m_isRoot && type == SERIALIZATION_TYPE_TOKEN)
                    break;

                // The key ends at the first space while the value runs to the line break, so a
                // value may contain spaces but a key may not.
                string key = BinaryToString(m_position, this.ReadBytesUntil(skip_bytes));
                string value = BinaryToString(m_position, this.ReadBytesUntil(new_line_bytes));

                
                if (type == SERIALIZATION_MAP_TOKEN)
                {
                    SMAP mapValue = new SMAP();
                    mapValue.name = value;

                    // The child shares the buffer and starts after the #map line. It reads until
                    // its closing # line, and its end position becomes the parent's.
                    SM_Serializer ser = new SM_Serializer(mapValue, m_stream);
                    ser.m_isRoot = false;
                    ser.m_position = m_position;
                    ser.m_bytes = m_bytes;

                    ser.Read();

                    m_position = ser.m_position;

                    m_map.Objects.SetValue(key, mapValue);
                }
                if (type == SERIALIZATION_FLOAT_TOKEN)
                {
                    float result;
                    // A value that fails to parse is stored as 0; both Write's ToString and this
                    // parse use the current culture.
                    float.TryParse(value, out result);
                    m_map.Floats.SetValue(key, result);
                }
                if (type == SERIALIZATION_INT_TOKEN)
                {
                    int result;
                    int.TryParse(value, out result);
                    m_map.Ints.SetValue(key, result);
                }
                if (type == SERIALIZATION_BOOL_TOKEN)
                {
                    // Bools are written as 1 or 0, so any other text reads as false.
                    m_map.Bools.SetValue(key, value == "1");
                }
                if (type == SERIALIZATION_STRING_TOKEN)
                {
                    m_map.Strings.SetValue(key, value);
                }
            }
        }

        public override void Write()
        {
            foreach (var item in m_map.Floats.dic)
            {
                byte[] type = Encoding.UTF8.GetBytes(SERIALIZATION_FLOAT_TOKEN);
                byte[] key = Encoding.UTF8.GetBytes(item.Key);
                byte[] value = Encoding.UTF8.GetBytes(item.Value.ToString());

                m_stream.Write(type, 0, type.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(key, 0, key.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(value, 0, value.Length);
                m_stream.Write(new_line_bytes, 0, new_line_bytes.Length);
            }

            foreach (var item in m_map.Ints.dic)
            {
                byte[] type = Encoding.UTF8.GetBytes(SERIALIZATION_INT_TOKEN);
                byte[] key = Encoding.UTF8.GetBytes(item.Key);
                byte[] value = Encoding.UTF8.GetBytes(item.Value.ToString());

                m_stream.Write(type, 0, type.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(key, 0, key.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(value, 0, value.Length);
                m_stream.Write(new_line_bytes, 0, new_line_bytes.Length);
            }

            foreach (var item in m_map.Bools.dic)
            {
                byte[] type = Encoding.UTF8.GetBytes(SERIALIZATION_BOOL_TOKEN);
                byte[] key = Encoding.UTF8.GetBytes(item.Key);
                byte[] value = Encoding.UTF8.GetBytes(item.Value ? "1" : "0");

                m_stream.Write(type, 0, type.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(key, 0, key.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(value, 0, value.Length);
                m_stream.Write(new_line_bytes, 0, new_line_bytes.Length);
            }

            foreach (var item in m_map.Strings.dic)
            {
                byte[] type = Encoding.UTF8.GetBytes(SERIALIZATION_STRING_TOKEN);
                byte[] key = Encoding.UTF8.GetBytes(item.Key);
                byte[] value = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(item.Value) ? string.Empty : item.Value);

                m_stream.Write(type, 0, type.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(key, 0, key.Length);
                m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                m_stream.Write(value, 0, value.Length);
                m_stream.Write(new_line_bytes, 0, new_line_bytes.Length);
            }

            // Null nested maps are skipped, so after a round trip their keys are absent rather
            // than holding null.
            foreach (var item in m_map.Objects.dic)
            {
                if (item.Value != null)
                {
                    byte[] type = Encoding.UTF8.GetBytes(SERIALIZATION_MAP_TOKEN);
                    byte[] key = Encoding.UTF8.GetBytes(item.Key);
                    byte[] value = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(item.Value.name) ? string.Empty : item.Value.name);

                    m_stream.Write(type, 0, type.Length);
                    m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                    m_stream.Write(key, 0, key.Length);
                    m_stream.Write(skip_bytes, 0, skip_bytes.Length);
                    m_stream.Write(value, 0, value.Length);
                    m_stream.Write(new_line_bytes, 0, new_line_bytes.Length);

                    // The child writes straight into the same stream between the #map line and the
                    // closing # line, as in "#map child T" CRLF "#i x 1" CRLF "#" CRLF.
                    SM_Serializer ser = new SM_Serializer(item.Value, m_stream);
                    ser.m_isRoot = false;
                    ser.Write();

                    byte[] break_map = Encoding.UTF8.GetBytes(SERIALIZATION_BREAK_TOKEN);

                    m_stream.Write(break_map, 0, break_map.Length);
                    m_stream.Write(new_line_bytes, 0, new_line_bytes.Length);
                }
            }
        }

        public override void Close()
        {
            
        }
    }
}
