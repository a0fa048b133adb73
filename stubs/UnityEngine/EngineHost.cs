// Stand-in for the Unity engine API: the host's entry point (not Unity API; the game never calls it).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the engine does for a built game: paths, start-up methods, the first scene, frames, and the player's input.
    /// Input (a key, a typed line, a click) is queued and each queued item takes one frame; keys go up the frame after.
    /// </summary>
    public static class EngineHost
    {
        class HostInput
        {
            public KeyCode[] Keys = new KeyCode[0];
            public KeyCode EventKey;
            public string Text;
            public GameObject Click;
            /// <summary>The point of Click's rect that the pointer goes to (fractions of its width and height), else its position.</summary>
            public Vector2? At;
            /// <summary>The object the mouse moves onto in this frame (a world object: its collider's centre on the screen).</summary>
            public GameObject Point;
            public GameObject[] Drag;
            public PointerEventData.InputButton Button;
            /// <summary>A screen point the mouse moves to in this frame, with the keys held on from the frame before (a drag).</summary>
            public Vector3? MoveTo;
            public bool Held;
        }

        /// <summary>Seconds of (unscaled) time per frame.</summary>
        public static float FrameTime = 1f / 60f;
        /// <summary>Frames a drag of world objects takes to move the mouse from the one to the other.</summary>
        const int DRAG_FRAMES = 10;
        static readonly Queue<HostInput> s_Input = new Queue<HostInput>();
        static bool s_ShutDown;
        static GameObject s_Hovered;

        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        public static void SetPaths(string resourcesDir, string dataPath, string persistentDataPath)
        {
            Resources.s_Root = resourcesDir;
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
        }

        public static void SetSystemLanguage(SystemLanguage language) { Application.systemLanguage = language; }

        /// <summary>Calls the assembly's static [RuntimeInitializeOnLoadMethod] methods of that load type.</summary>
        public static void RunInitializeMethods(Assembly assembly, RuntimeInitializeLoadType loadType)
        {
            foreach (Type t in assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || a.loadType != loadType || m.GetParameters().Length != 0) continue;
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
        }

        /// <summary>The build's scene list, for SceneManager.LoadScene(index) and Scene.buildIndex.</summary>
        public static void SetSceneNames(params string[] names) { SceneManager.s_Names.Clear(); SceneManager.s_Names.AddRange(names); }

        /// <summary>Loads a scene at once (the first scene, before any frame runs).</summary>
        public static void LoadScene(string name) { SceneManager.LoadNow(name, LoadSceneMode.Single); }

        /// <summary>Presses the keys together (e.g. LeftControl and F12) and releases them together.</summary>
        public static void PressKey(params KeyCode[] keys) { s_Input.Enqueue(new HostInput { Keys = keys, EventKey = keys[keys.Length - 1] }); }

        /// <summary>The line goes into the IMGUI text field, then Return is pressed (as a key and as a KeyDown event).</summary>
        public static void TypeLine(string text) { s_Input.Enqueue(new HostInput { Keys = new[] { KeyCode.Return }, EventKey = KeyCode.Return, Text = text }); }

        /// <summary>
        /// Clicks the active object of that name (the newest one if several; "A/B" paths work), else the one whose UI text
        /// reads so, as a player would: the pointer moves onto it (enters it) and stays still a frame, then the left
        /// mouse button goes down and its pointer down, up and click handlers run (Button raises onClick). False if none.
        /// A world object (a collider or a renderer, no RectTransform) gets no handlers: the button goes down and up, and
        /// the game's own code raycasts from the camera onto its point on the screen.
        /// A right click presses the right button, and the handlers run in the frame it goes up, as the engine clicks on
        /// release (the game reads the right button's release there).
        /// At: the point of a UI object's rect that is clicked, as fractions of its width and height (else its position).
        /// </summary>
        public static bool Click(string name, bool right = false, Vector2? at = null)
        {
            GameObject target = Find(name);
            if (target == null) return false;
            bool ui = !InWorld(target);
            s_Input.Enqueue(new HostInput { Point = target });
            s_Input.Enqueue(new HostInput());
            s_Input.Enqueue(new HostInput { Keys = new[] { right ? KeyCode.Mouse1 : KeyCode.Mouse0 }, Click = ui && !right ? target : null, At = at });
            if (ui && right) s_Input.Enqueue(new HostInput { Click = target, Button = PointerEventData.InputButton.Right, At = at });
            return true;
        }

        static bool InWorld(GameObject go)
        {
            return !(go.transform is RectTransform) && (go.GetComponent<Collider>() != null || go.GetComponent<Renderer>() != null);
        }

        /// <summary>
        /// Drags the object named first onto the other ("FROM TO", names may hold spaces): with the button down, pointer
        /// down and begin-drag on FROM, drag to TO, the pointer leaves FROM and enters TO, then pointer up and end-drag.
        /// World objects are dragged as a player would: the mouse moves onto FROM, the button goes down, the mouse moves
        /// over some frames to where TO is on the screen with the button held, and the button goes up.
        /// </summary>
        public static bool Drag(string fromTo)
        {
            for (int i = fromTo.IndexOf(' '); i > 0; i = fromTo.IndexOf(' ', i + 1))
            {
                GameObject from = Find(fromTo.Substring(0, i)), to = Find(fromTo.Substring(i + 1).Trim());
                if (from == null || to == null) continue;
                if (InWorld(from) && Camera.main != null)
                {
                    Vector3 a = ScreenPoint(from), b = ScreenPoint(to);
                    s_Input.Enqueue(new HostInput { Point = from });
                    s_Input.Enqueue(new HostInput());
                    s_Input.Enqueue(new HostInput { Keys = new[] { KeyCode.Mouse0 } });
                    for (int f = 1; f <= DRAG_FRAMES; f++)
                        s_Input.Enqueue(new HostInput { Keys = new[] { KeyCode.Mouse0 }, Held = true, MoveTo = Vector3.Lerp(a, b, (float)f / DRAG_FRAMES) });
                    return true;
                }
                s_Input.Enqueue(new HostInput { Keys = new[] { KeyCode.Mouse0 }, Drag = new[] { from, to } });
                return true;
            }
            return false;
        }

        /// <summary>Where a world object is on the screen: its box collider's centre, else its position.</summary>
        static Vector3 ScreenPoint(GameObject go)
        {
            BoxCollider box = go.GetComponent<BoxCollider>();
            return Camera.main.WorldToScreenPoint(go.transform.TransformPoint(box != null ? box.center : Vector3.zero));
        }

        static GameObject Find(string name)
        {
            GameObject target = null;
            foreach (GameObject go in Engine.LiveObjects)
                if (Object.IsAlive(go) && go.activeInHierarchy && Engine.MatchesPath(go, name)) target = go;
            // A person clicks what is shown: else the object whose UI text reads so (clones share their names).
            if (target == null)
                foreach (GameObject go in Engine.LiveObjects)
                {
                    UI.Text text = Object.IsAlive(go) && go.activeInHierarchy ? go.GetComponent<UI.Text>() : null;
                    if (text != null && text.text == name) target = go;
                }
            return target;
        }

        /// <summary>Runs frames for that many seconds of unscaled time (stops early on Application.Quit).</summary>
        public static void Wait(float seconds)
        {
            for (int i = 0, n = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)); i < n && !s_ShutDown; i++) RunFrame();
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destruction, scene load.</summary>
        public static void RunFrame()
        {
            if (s_ShutDown) return;
            Time.Advance(FrameTime);
            HostInput input = null;
            if (s_Input.Count > 0 && (s_Input.Peek().Held || !Array.Exists(s_Input.Peek().Keys, Input.GetKey))) input = s_Input.Dequeue();
            Input.BeginFrame(input != null ? input.Keys : new KeyCode[0]);
            if (input?.Point != null && Object.IsAlive(input.Point) && !InWorld(input.Point))
            {
                Input.mousePosition = input.Point.transform.position;
                Hover(input.Point, null);
            }
            else if (input?.Point != null && Object.IsAlive(input.Point) && Camera.main != null)
            {
                Hover(null, null);
                Input.mousePosition = ScreenPoint(input.Point);
            }
            if (input?.MoveTo != null) Input.mousePosition = input.MoveTo.Value;

            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
                if (Running(mb) && !mb.m_Started) { mb.m_Started = true; Engine.Send(mb, "Start"); }
            if (input?.Click != null) Click(input.Click, input.Button, input.At);
            if (input?.Drag != null) Drag(input.Drag[0], input.Drag[1]);
            Send("Update");
            Coroutines.Resume(false);
            Send("LateUpdate");
            Engine.ProcessDestroys();

            GUIInput.PendingText = input?.Text;
            RunGUI(EventType.Layout, KeyCode.None);
            if (input != null && input.EventKey != KeyCode.None) RunGUI(EventType.KeyDown, input.EventKey);
            RunGUI(EventType.Repaint, KeyCode.None);
            GUIInput.PendingText = null;

            Coroutines.Resume(true);
            Engine.ProcessDestroys();
            SceneManager.LoadPending();
            if (Application.s_QuitRequested) Shutdown();
        }

        /// <summary>
        /// OnApplicationQuit to every behaviour, then, as the engine quits, every object is disabled (OnDisable) before
        /// any is destroyed (OnDestroy).
        /// </summary>
        public static void Shutdown()
        {
            if (s_ShutDown) return;
            s_ShutDown = true;
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
                if (Object.IsAlive(mb) && mb.m_Awoken) Engine.Send(mb, "OnApplicationQuit");
            foreach (GameObject go in Engine.LiveObjects.ToArray())
                if (Object.IsAlive(go) && go.transform.parent == null && go.activeSelf) Engine.ActivationChanged(go, false);
            foreach (GameObject go in Engine.LiveObjects.ToArray())
                if (Object.IsAlive(go) && go.transform.parent == null) Engine.DestroyNow(go);
        }

        static bool Running(MonoBehaviour mb) { return Object.IsAlive(mb) && mb.m_Enabled && mb.m_GameObject.activeInHierarchy; }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
                if (mb.m_Started && Running(mb)) Engine.Send(mb, message);
        }

        static void RunGUI(EventType type, KeyCode key)
        {
            var e = new Event { type = type, keyCode = key };
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
                if (mb.m_Started && Running(mb) && Engine.HasMessage(mb, "OnGUI"))
                {
                    Event.current = e;
                    Engine.Send(mb, "OnGUI");
                }
            Event.current = null;
        }

        static void Click(GameObject go, PointerEventData.InputButton button, Vector2? at)
        {
            if (!Object.IsAlive(go) || !go.activeInHierarchy) return;
            Vector3 p = go.transform.position;
            if (at != null && go.transform is RectTransform rt)
            {
                Rect r = rt.rect;
                p = rt.TransformPoint(new Vector3(r.x + r.width * at.Value.x, r.y + r.height * at.Value.y, 0f));
            }
            Input.mousePosition = p;
            var data = new PointerEventData(EventSystem.current) { position = p, pointerPress = go, button = button };
            Hover(go, data);
            Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        static void Drag(GameObject from, GameObject to)
        {
            if (!Object.IsAlive(from) || !from.activeInHierarchy || !Object.IsAlive(to)) return;
            var data = new PointerEventData(EventSystem.current) { position = from.transform.position, pointerPress = from, pointerDrag = from };
            Hover(from, data);
            Execute<IPointerDownHandler>(from, h => h.OnPointerDown(data));
            Execute<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
            Input.mousePosition = to.transform.position;
            data.position = to.transform.position;
            Execute<IDragHandler>(from, h => h.OnDrag(data));
            Hover(to, data);
            Execute<IPointerUpHandler>(from, h => h.OnPointerUp(data));
            Execute<IEndDragHandler>(from, h => h.OnEndDrag(data));
        }

        /// <summary>
        /// The pointer leaves the object it was over (exit handlers) and enters go (enter handlers; null: no UI object).
        /// The input modules keep it as the mouse pointer's last event data, with go and its parents as hovered.
        /// </summary>
        static void Hover(GameObject go, PointerEventData data)
        {
            if (s_Hovered == go) return;
            data = data ?? new PointerEventData(EventSystem.current);
            if (Object.IsAlive(s_Hovered)) Execute<IPointerExitHandler>(s_Hovered, h => h.OnPointerExit(data));
            s_Hovered = go;
            foreach (MonoBehaviour mb in Engine.Behaviours)
                if (mb is PointerInputModule module) module.m_PointerData[-1] = data;
            if (go == null) return;
            data.pointerEnter = go;
            data.hovered.Clear();
            for (Transform t = go.transform; t != null; t = t.parent) data.hovered.Add(t.gameObject);
            Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
        }

        /// <summary>Like the event system: the first object up from go that has such a handler gets the call, on each of them.</summary>
        static void Execute<T>(GameObject go, Action<T> call)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
    }
}
