/*
 * Reads and writes plain-text configuration with one key and one value per line, held in a string
 * dictionary inside ConfigMap. Write and Read take either a stream or a file path and report
 * problems through a MESSAGE value. They keep the last failure text in a shared static field for
 * GetError. The typed getters on ConfigMap convert the stored strings on demand.
 */
using System.IO;
using System.Collections.Generic;
using FastSerialization;

namespace Refugees.Config
{
    public class ConfigMap
    {
        internal Dictionary<string, string> m_values = new Dictionary<string, string>();

		public ConfigMap()
		{
		}

        /// <summary>
        /// The value is stored as its ToString result, so it must not be null; setting an existing
        /// key overwrites it.
        /// </summary>
        public void Set(string key, object value)
        {
            if (this.m_values.ContainsKey(key) == false)
                this.m_values.Add(key, value.ToString());
            else
            this.m_values[key] = value.ToString();
        }

        private bool GetVal(string key, out string str)
        {
            if (this.m_values.ContainsKey(key))
            {
                str = this.m_values[key];
                return true;
            }

            str = null;
            return false;
        }

        public bool GetInt(string key, ref int v)
        {
            string str;
            if (this.GetVal(key, out str))
            {
                int i;
                // Returns true whenever the key exists, even if parsing fails, and GetFloat does
                // the same; then v keeps its previous value, e.g. "speed abc" leaves v unchanged.
                if (int.TryParse(str, out i))
                    v = i;
                return true;
            }
            return false;
        }

        public bool GetFloat(string key, ref float v)
        {
            string str;
            if (this.GetVal(key, out str))
            {
                float i;
                if (float.TryParse(str, out i))
                    v = i;
                return true;
            }
            return false;
        }

        public bool GetString(string key, ref string v)
        {
            string str;
            if (this.GetVal(key, out str))
            {
                v = str;
                return true;
            }

            return false;
        }
	}

    // save and load key-value config files
    public static class ConfigIO
    {
        public enum MESSAGE
        {
            // Everything is ok
            SUCCESS,
            // Unkown error
            UNKOWN_ERROR,
            // Stream error 
            FS_NULL_ERROR,
            // Stream error
            FS_CANNOT_WRITE_ERROR,
            // Stream error
            FS_CANNOT_READ_ERROR,
            // Config map error
            MAP_NULL_ERROR,
            // Read by path error
            FILE_DOESNT_EXIST,
        }

        /// <summary>
        /// Shared by all calls and set only on failure, so after a successful call it still holds
        /// the previous error.
        /// </summary>
        private static string m_error = null;

        public static MESSAGE Write(Stream fs, ConfigMap map)
        {
            if (fs == null)
            {
                m_error = "FS is NULL";
                return MESSAGE.FS_NULL_ERROR;
            }

            if (fs.CanWrite == false)
            {
                m_error = "FS cannot write";
                return MESSAGE.FS_CANNOT_WRITE_ERROR;
            }

            if (map == null)
            {
                m_error = "ConfigMap is NULL";
                return MESSAGE.MAP_NULL_ERROR;
            }

            // Each entry becomes "key value" separated by one space; closing the writer also
            // closes fs.
            StreamWriter sw = new StreamWriter(fs);
            foreach (KeyValuePair<string, string> pair in map.m_values)
                sw.WriteLine(string.Format("{0} {1}", pair.Key, pair.Value));

            sw.Close();

            return MESSAGE.SUCCESS;
        }

        public static MESSAGE Write(string path, ConfigMap map)
        {
            // FileMode.Create truncates an existing file before writing.
            FileStream fs = new FileStream(path, FileMode.Create);
            MESSAGE message = Write(fs, map);
            fs.Close();

            return message;
        }

        public static MESSAGE Read(Stream fs, ref ConfigMap map)
        {
            if (fs == null)
            {
                m_error = "FS is NULL";
                return MESSAGE.FS_NULL_ERROR;
            }

            if (fs.CanRead == false)
            {
                m_error = "FS cannot read";
                return MESSAGE.FS_CANNOT_READ_ERROR;
            }

            // A null map is replaced by a new one; an existing map keeps its entries, and keys
            // read from the stream overwrite them.
            if (map == null)
                map = new ConfigMap();

            StreamReader sr = new StreamReader(fs);

            do
            {
                string line = sr.ReadLine();
                if (line == null)
                    break;
                if (line.BeginsWith("#"))
                    continue;

                string key = null;
                string val = null;
                bool is_val = false;
                int state = 0;
                // The first space ends the key; later non-space characters go to the value, and
                // spaces after the value has begun stay in it, e.g. "name Big Tom" gives key
                // "name" and value "Big Tom". Spaces between key and value are dropped, and a line
                // starting with a space has an empty key.
                for (int i = 0; i < line.Length; ++i)
                {
                    char ch = line[i];
                    bool is_space = ch == ' ';
                    if (is_val == false &&
                        is_space)
                    {
                        state = 0;
                        is_val = true;
                    }
                    else if (is_val == false &&
                             is_space == false)
                        state = 1;
                    else if (is_val == true &&
                             is_space == false)
                        state = 2;

                    if (state == 1)
                        key += ch;
                    else if (state == 2)
                        val += ch;
                }

                // Lines lacking either part, such as a bare key, are not stored.
                if (!string.IsNullOrEmpty(key) &&
                    !string.IsNullOrEmpty(val))
                    map.Set(key, val);

            } while (!sr.EndOfStream);

            sr.Close();

            return MESSAGE.SUCCESS;
        }

        public static MESSAGE Read(string path, ref ConfigMap map)
        {
            // Missing files are reported before any stream is opened.
            if (File.Exists(path) == false)
            {
                m_error = string.Format("File doesn't exist at {0}", path);
                return MESSAGE.FILE_DOESNT_EXIST;
            }

            FileStream fs = new FileStream(path, FileMode.Open);
            MESSAGE message = Read(fs, ref map);
            fs.Close();
            return message;
        }

        public static string GetError()
        {
            return m_error;
        }
    }
}
