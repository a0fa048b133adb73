/*
 * Asset library that stores sprites, textures, text assets, audio clips and other objects by
 * string key, plus a static registry that finds libraries by key. Unity can't serialize
 * dictionaries, so OnBeforeSerialize flattens each dictionary into a value array and a matching
 * key array, and OnAfterDeserialize rebuilds the dictionaries from them. The static Load* lookups
 * take a library key and, if that key isn't registered yet, load the Resources path
 * Libraries/<key>. They then return the entry from the matching dictionary, or null when the
 * library or the entry is missing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Refugees.Common
{
    [System.Serializable]
    public class ResourcesLibrary : ScriptableObject, ISerializationCallbackReceiver
    {
        public bool storeByName = false;

        /// <summary>
        /// Each serialized value array pairs by index with the key array that follows it, and both
        /// are rewritten by OnBeforeSerialize and ClearAll.
        /// </summary>
        [HideInInspector][SerializeField]
        private Sprite[] _spriteResources;

        [HideInInspector][SerializeField]
        private string[] _spriteResourcesPathes;

        [SerializeField][HideInInspector]
        private Texture[] _textureResources;

        [SerializeField][HideInInspector]
        private string[] _textureResourcesPathes;

        [SerializeField][HideInInspector]
        private TextAsset[] _textResources;

        [SerializeField][HideInInspector]
        private string[] _textResourcesPathes;

        [SerializeField][HideInInspector]
        Object[] _otherResources;

        [HideInInspector][SerializeField]
        string[] _otherPathes;


        [HideInInspector][SerializeField]
        private AudioClip[] _audioResouces;

        [SerializeField][HideInInspector]
        private string[] _audioResourcesPathes;



        /// <summary>
        /// Runtime lookup tables rebuilt from the serialized arrays. Their keys are the same
        /// strings the path arrays store.
        /// </summary>
        public Dictionary<string, Sprite> spriteResourcses = new Dictionary<string, Sprite>();
        public Dictionary<string, Texture> textureResoureces = new Dictionary<string, Texture>();
        public Dictionary<string, TextAsset> textResourcses = new Dictionary<string, TextAsset>();

        public Dictionary<string, Object> otherResources = new Dictionary<string, Object>();

        public Dictionary<string, AudioClip> audioClipResources = new Dictionary<string, AudioClip>();


        #region STATIC_REGION

        /// <summary>
        /// Registry of loaded libraries, where one library can sit under two keys: its asset name
        /// and its path below Libraries/.
        /// </summary>
        private static Dictionary<string, ResourcesLibrary> _instances = new Dictionary<string, ResourcesLibrary>();

        /// <summary>
        /// Rebuilds only the sprite table from the serialized arrays, then registers the library
        /// under its asset name.
        /// </summary>
        private void Load()
        {
            SetPathesAndValues(ref spriteResourcses, _spriteResources, _spriteResourcesPathes);

            // The first library registered under a name is kept. The key is the asset name;
            // LoadLibrary also registers the library under its path below Libraries/.
            if (!_instances.ContainsKey(name))
            {
                _instances.Add(name, this);
            }
        }

        private void Unload()
        {
            // Removes only the asset-name key, and only if this library is registered under some
            // key, so a path key that differs from the name stays registered.
            if (_instances.ContainsValue(this))
            {
                _instances.Remove(name);
            }
        }

        /// <summary>
        /// Returns false when Resources has no ResourcesLibrary at path. Loading Libraries/UI
        /// registers the library under its asset name and under UI. If another library already
        /// holds the UI key, that other library keeps it.
        /// </summary>
        private static bool LoadLibrary(string path)
        {
            ResourcesLibrary _lib = Resources.Load<ResourcesLibrary>(path);

            if (_lib != null)
            {   
                _lib.Load();
                string key = path.StartsWith("Libraries/") ? path.Substring("Libraries/".Length) : path;
                if (!_instances.ContainsKey(key))
                {
                    _instances.Add(key, _lib);
                }
                return true;
            }

            return false;
        }

        private static void UnloadLibrary(string lib)
        {
            if (_instances.ContainsKey(lib))
            {
                _instances[lib].Unload();
            }
        }

        public static Sprite LoadSprite(string lib, string sprite)
        {
			// A null library or resource key returns null before any loading.
			if (lib == null || sprite == null)
				return null;

            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }
                
            if (!_instances[lib].spriteResourcses.ContainsKey(sprite))
                return null;

            return _instances[lib].spriteResourcses[sprite];
        }

        public static Texture LoadTexture(string lib, string tex)
        {
			if (lib == null || tex == null)
				return null;

            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            if (!_instances[lib].textureResoureces.ContainsKey(tex))
                return null;

            return _instances[lib].textureResoureces[tex];
        }

        public static TextAsset LoadText(string lib, string text)
        {
            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            if (!_instances[lib].textResourcses.ContainsKey(text))
                return null;

            return _instances[lib].textResourcses[text];
        }

        /// <summary>
        /// The result is the serialized text array rather than the dictionary values.
        /// </summary>
        public static TextAsset[] LoadAllTexts(string lib)
        {
            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            for (int i = 0; i < _instances[lib]._textResourcesPathes.Length; i++)
            {
                LoadText(lib, _instances[lib]._textResourcesPathes[i]);
            }

            return _instances[lib]._textResources;
        }

        public static Object LoadObject(string lib, string obj)
        {
            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            if (!_instances[lib].otherResources.ContainsKey(obj))
                return null;

            return _instances[lib].otherResources[obj];
        }

        /// <summary>
        /// A stored object of another type gives null through the as cast, the same as a missing
        /// key.
        /// </summary>
        public static T LoadObjectAs<T>(string lib, string obj) where T : Object
        {
            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            if (!_instances[lib].otherResources.ContainsKey(obj))
                return null;

            return _instances[lib].otherResources[obj] as T;
        }

        public static AudioClip LoadAudioClip(string lib, string obj)
        {
            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            if (!_instances[lib].audioClipResources.ContainsKey(obj))
                return null;

            return _instances[lib].audioClipResources[obj];
        }

        private static bool ResourceExist(IEnumerable<string> filesCollection, string id)
        {
            bool exist = false;

            foreach (var file in filesCollection)
            {
                if (file == id)
                {
                    exist = true;
                    break;
                }
            }

            return exist;
        }

        /// <summary>
        /// The Exist checks scan the serialized key arrays rather than the dictionaries, and they
        /// load the library through GetLibrary if needed.
        /// </summary>
        public static bool SpriteExist(string lib, string id)
        {
            var templib = GetLibrary(lib);
            return ResourceExist(templib._spriteResourcesPathes, id);
        }

        public static bool TextureExist(string lib, string id)
        {
            var templib = GetLibrary(lib);
            return ResourceExist(templib._textureResourcesPathes, id);
        }

        public static bool TextExist(string lib, string id)
        {
            var templib = GetLibrary(lib);
            return ResourceExist(templib._textResourcesPathes, id);
        }

        public static bool OtherExist(string lib, string id)
        {
            var templib = GetLibrary(lib);
            return ResourceExist(templib._otherPathes, id);
        }

        public static bool AudioExist(string lib, string id)
        {
            var templib = GetLibrary(lib);
            return ResourceExist(templib._audioResourcesPathes, id);
        }

        /// <summary>
        /// Checks the registry only, and unlike the lookups it never loads a library.
        /// </summary>
        public static bool ExistLibrary(string lib)
        {
            if (_instances.ContainsKey(lib))
                return true;

            return false;
        }

        #endregion
            
        
        /// <summary>
        /// Unity calls this before writing the asset, and it copies each dictionary into its value
        /// and key arrays.
        /// </summary>
        public void OnBeforeSerialize()
        {
            GetPathesAndValues(spriteResourcses, out _spriteResources, out _spriteResourcesPathes);
            GetPathesAndValues(textureResoureces, out _textureResources, out _textureResourcesPathes);
            GetPathesAndValues(textResourcses, out _textResources, out _textResourcesPathes);
            GetPathesAndValues(otherResources, out _otherResources, out _otherPathes);
            GetPathesAndValues(audioClipResources, out _audioResouces, out _audioResourcesPathes);
        }

        public void OnAfterDeserialize()
        {
            SetPathesAndValues(ref spriteResourcses, _spriteResources, _spriteResourcesPathes);
            SetPathesAndValues(ref textureResoureces, _textureResources, _textureResourcesPathes);
            SetPathesAndValues(ref textResourcses, _textResources, _textResourcesPathes);
            SetPathesAndValues(ref otherResources, _otherResources, _otherPathes);
            SetPathesAndValues(ref audioClipResources, _audioResouces, _audioResourcesPathes);
        }

        /// <summary>
        /// Dictionary Keys and Values enumerate in the same order, so index i of both lists belongs
        /// to one entry.
        /// </summary>
        private void GetPathesAndValues<T>(Dictionary<string, T> dic, out T[] values, out string[] pathes)
        {
            values = new T[dic.Count];
            pathes = new string[dic.Count];

            List<string> _pathes = new List<string>(dic.Keys);
            List<T> _values = new List<T>(dic.Values);

            int size = dic.Count;

            for (int i = 0; i < size; i++)
            {
                values[i] = _values[i];
                pathes[i] = _pathes[i];
            }
        }

        /// <summary>
        /// Replaces the dictionary's content with pairs built by index. pathes must be at least as
        /// long as values, and a repeated key makes Add throw. Null arrays leave an empty
        /// dictionary.
        /// </summary>
        private void SetPathesAndValues<T>(ref Dictionary<string, T> dic, T[] values, string[] pathes)
        {
            if (dic == null)
            {
                dic = new Dictionary<string, T>();
            }
            else
            {
                dic.Clear();
            }

            if (values == null || pathes == null)
            {
                return;
            }

            int size = values.Length;

            for (int i = 0; i < size; i++)
            {
                dic.Add(pathes[i], values[i]);
            }
        }

        /// <summary>
        /// Reverse lookup that returns the first key whose value Equals obj, leaving path null when
        /// nothing matches.
        /// </summary>
        private static bool FindResourcePath<T>(Dictionary<string, T> dic, T obj, out string path)
        {
            path = null;
            bool exist = false;

            foreach (var pair in dic)
            {
                if(pair.Value.Equals(obj))
                {
                    path = pair.Key;
                    exist = true;
                    break;
                }
            }

            return exist;
        }

        /// <summary>
        /// Lists every registry key, so a library registered under both its name and its path key
        /// appears twice.
        /// </summary>
        public static string[] GetAllLoadedLibraries()
        {
            string[] result = new string[_instances.Count];

            var enumerator = _instances.Keys.GetEnumerator();
            
            int index = 0;
            while (enumerator.MoveNext())
            {
                result[index++] = enumerator.Current;
            }

            return result;
        }

        /// <summary>
        /// Empties only the sprite and texture tables together with their serialized arrays, and
        /// leaves text, audio and other entries in place.
        /// </summary>
        public void ClearAll()
        {
            Clear(ref spriteResourcses, ref _spriteResources, ref _spriteResourcesPathes);
            Clear(ref textureResoureces, ref _textureResources, ref _textureResourcesPathes);
        }

        private void Clear<T>(ref Dictionary<string, T> dic, ref T[] array, ref string[] pathes)
        {
            dic.Clear();
            array = new T[0];
            pathes = new string[0];
        }

        /// <summary>
        /// Returns null when the library is neither registered nor loadable from
        /// Libraries/&lt;lib&gt;.
        /// </summary>
        public static ResourcesLibrary GetLibrary(string lib)
        {
            if (!_instances.ContainsKey(lib))
            {
                if (!LoadLibrary("Libraries/" + lib))
                    return null;
            }

            return _instances[lib];
        }
    }
}
