// Stand-in for the Unity engine API: SceneManager. A scene's view, if one ships, is the prefab file Resources/Scenes/<name>.
using System.Collections.Generic;
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public bool IsValid() { return name != null; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Build index of each scene name: EngineHost.SetSceneNames, then names as they are loaded.</summary>
        internal static readonly List<string> s_Names = new List<string>();
        static Scene s_Active;
        static string s_Pending;
        static LoadSceneMode s_PendingMode;

        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>The load happens at the end of the current frame, as in the engine.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Pending = sceneName; s_PendingMode = mode; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(s_Names[sceneBuildIndex], mode); }

        internal static void LoadPending()
        {
            while (s_Pending != null)
            {
                string n = s_Pending;
                s_Pending = null;
                LoadNow(n, s_PendingMode);
            }
        }

        /// <summary>Destroys what is not kept (single mode), makes the scene active, instantiates its view, raises sceneLoaded.</summary>
        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in Engine.LiveObjects.ToArray())
                    if (Object.IsAlive(go) && go.transform.parent == null && !go.m_DontDestroy) Engine.DestroyNow(go);
            if (!s_Names.Contains(sceneName)) s_Names.Add(sceneName);
            var scene = new Scene { name = sceneName, buildIndex = s_Names.IndexOf(sceneName) };
            if (mode == LoadSceneMode.Single) s_Active = scene;
            Cloner.InstantiateScene(Resources.LoadScene("Scenes/" + sceneName));
            try { sceneLoaded?.Invoke(scene, mode); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
