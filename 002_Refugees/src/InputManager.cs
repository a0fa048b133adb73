/*
 * Polls Unity's legacy Input API once per frame and dispatches to callbacks registered through the
 * static Bind methods for keys, named buttons, axes and mouse buttons. Each binding table is keyed
 * by input id, then press type (axes have no press type), then a target object that groups
 * callbacks, then the list of callbacks. Unbind prunes any level left empty, so Update polls only
 * inputs that still have bindings. A hidden GameObject created at startup hosts the component. All
 * state is static, so any script can bind without a reference to the component. Update also
 * records the per-frame mouse movement that GetMouseDelta returns.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public sealed class InputManager : MonoBehaviour
{
    /// <summary>
    /// Runs once when play starts and creates a host object that survives scene loads, so polling
    /// continues across scenes.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        GameObject go = new GameObject("_input_manager_");
        DontDestroyOnLoad(go);
        // AddComponent runs Awake before the next line assigns instance, so this first component
        // passes the duplicate check in Awake.
        InputManager im = go.AddComponent<InputManager>();
        instance = im;
    }

    #region Operational Members
    private static InputManager instance;

    /// <summary>
    /// The target level lets several owners bind the same key independently and gives Unbind a
    /// group to prune.
    /// </summary>
    private static Dictionary<KeyCode, Dictionary<IM_PRESS_TYPE, Dictionary<object, List<IM_ON_KEY>>>> keyBindings = new Dictionary<KeyCode, Dictionary<IM_PRESS_TYPE, Dictionary<object, List<IM_ON_KEY>>>>();
    private static Dictionary<string, Dictionary<IM_PRESS_TYPE, Dictionary<object, List<IM_ON_KEY>>>> buttonBindings = new Dictionary<string, Dictionary<IM_PRESS_TYPE, Dictionary<object, List<IM_ON_KEY>>>>();
    private static Dictionary<string, Dictionary<object, List<IM_ON_AXIS>>> axisBindings = new Dictionary<string, Dictionary<object, List<IM_ON_AXIS>>>();

    private static Dictionary<int, Dictionary<IM_MOUSE_PRESS_TYPE, Dictionary<object, List<IM_ON_MOUSE>>>> mouseBindings = new Dictionary<int, Dictionary<IM_MOUSE_PRESS_TYPE, Dictionary<object, List<IM_ON_MOUSE>>>>();

    void Awake()
    {
        // Any InputManager component added after Init has set instance removes itself, leaving one
        // poller so callbacks don't fire twice per frame.
        if (instance != null)
            Destroy(this);
    }

    /// <summary>
    /// Each table's keys are copied into a list before polling, so a callback that binds or unbinds
    /// does not modify a dictionary that is being enumerated.
    /// </summary>
    void Update()
    {
        // Keys
        List<KeyCode> keys = new List<KeyCode>(keyBindings.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            KeyCode k = keys[i];
            if (Input.GetKeyDown(k))
                InvokeKey(k, IM_PRESS_TYPE.DOWN);

            // On the frame a key goes down, GetKey is also true, so DOWN and PRESSED both fire
            // that frame; PRESSED then fires every frame until the key is released.
            if (Input.GetKey(k))
                InvokeKey(k, IM_PRESS_TYPE.PRESSED);

            if (Input.GetKeyUp(k))
                InvokeKey(k, IM_PRESS_TYPE.UP);
        }

        // Buttons
        List<string> buttons = new List<string>(buttonBindings.Keys);
        for (int i = 0; i < buttons.Count; i++)
        {
            string k = buttons[i];
            if (Input.GetButtonDown(k))
                InvokeButton(k, IM_PRESS_TYPE.DOWN);

            if (Input.GetButton(k))
                InvokeButton(k, IM_PRESS_TYPE.PRESSED);

            if (Input.GetButtonUp(k))
                InvokeButton(k, IM_PRESS_TYPE.UP);
        }

        // Axis
        List<string> axis = new List<string>(axisBindings.Keys);
        for (int i = 0; i < axis.Count; i++)
        {
            string k = axis[i];
            float f = Input.GetAxis(k);
            // Axis callbacks fire only while the value is non-zero, so no final 0.0 is sent once
            // the axis settles.
            if (f != 0.0f)
                InvokeAxis(k, f);
        }

        // Mouse Buttons
        List<int> mouseButtons = new List<int>(mouseBindings.Keys);
        for (int i = 0; i < mouseButtons.Count; i++)
        {
            int b = mouseButtons[i];
            if (Input.GetMouseButtonDown(b))
                InvokeMouseButton(b, IM_MOUSE_PRESS_TYPE.DOWN);

            if (Input.GetMouseButton(b))
                InvokeMouseButton(b, IM_MOUSE_PRESS_TYPE.PRESSED);

            if (Input.GetMouseButtonUp(b))
                InvokeMouseButton(b, IM_MOUSE_PRESS_TYPE.UP);
        }

        // The delta is taken last each frame against the previous frame's position.
        // mouseLastPosition starts at zero, so the first frame's delta equals the absolute
        // position; a cursor at (400, 300) gives a delta of (400, 300).
        Vector2 currentMousePosition = GetMousePosition();
        mouseDelta = currentMousePosition - InputManager.mouseLastPosition;
        mouseLastPosition = currentMousePosition;
    }

    #endregion

    #region Public Interface

    /// <summary>
    /// Can also be called directly to simulate input. Callbacks run grouped by target in the
    /// dictionary's order, and within a target in the order they were bound. Only the outer list of
    /// targets is a snapshot.
    /// </summary>
    public static void InvokeKey(KeyCode key, IM_PRESS_TYPE type)
    {
        if (!keyBindings.ContainsKey(key))
            return;

        if (!keyBindings[key].ContainsKey(type))
            return;

        List<List<IM_ON_KEY>> lists = new List<List<IM_ON_KEY>>(keyBindings[key][type].Values);

        for (int i = 0; i < lists.Count; i++)
            for (int c = 0; c < lists[i].Count; c++)
                lists[i][c]();
    }

    /// <summary>
    /// Creates each missing level on the way down. A callback bound twice is stored twice and fires
    /// twice per event.
    /// </summary>
    public static void BindKey(KeyCode key, IM_PRESS_TYPE type, object target, IM_ON_KEY callback)
    {
        if (!keyBindings.ContainsKey(key))
            keyBindings.Add(key, new Dictionary<IM_PRESS_TYPE, Dictionary<object, List<IM_ON_KEY>>>());

        if (!keyBindings[key].ContainsKey(type))
            keyBindings[key].Add(type, new Dictionary<object, List<IM_ON_KEY>>());

        if (!keyBindings[key][type].ContainsKey(target))
            keyBindings[key][type].Add(target, new List<IM_ON_KEY>());

        keyBindings[key][type][target].Add(callback);
    }

    /// <summary>
    /// Removes one matching callback, then prunes each level left empty from the bottom up. For
    /// example, unbinding the last DOWN callback of a key removes that key, so Update stops polling
    /// it. Unknown keys, types or targets are ignored.
    /// </summary>
    public static void UnbindKey(KeyCode key, IM_PRESS_TYPE type, object target, IM_ON_KEY callback)
    {
        if (!keyBindings.ContainsKey(key))
            return;

        if (!keyBindings[key].ContainsKey(type))
            return;

        if (!keyBindings[key][type].ContainsKey(target))
            return;

        keyBindings[key][type][target].Remove(callback);

        if (keyBindings[key][type][target].Count == 0)
            keyBindings[key][type].Remove(target);

        if (keyBindings[key][type].Count == 0)
            keyBindings[key].Remove(type);

        if (keyBindings[key].Count == 0)
            keyBindings.Remove(key);
    }

    /// <summary>
    /// Same dispatch as InvokeKey, keyed by the button name that is passed to Input.GetButton.
    /// </summary>
    public static void InvokeButton(string key, IM_PRESS_TYPE type)
    {
        if (!buttonBindings.ContainsKey(key))
            return;

        if (!buttonBindings[key].ContainsKey(type))
            return;

        List<List<IM_ON_KEY>> lists = new List<List<IM_ON_KEY>>(buttonBindings[key][type].Values);

        for (int i = 0; i < lists.Count; i++)
            for (int c = 0; c < lists[i].Count; c++)
                lists[i][c]();
    }

    public static void BindButton(string key, IM_PRESS_TYPE type, object target, IM_ON_KEY callback)
    {
        if (!buttonBindings.ContainsKey(key))
            buttonBindings.Add(key, new Dictionary<IM_PRESS_TYPE, Dictionary<object, List<IM_ON_KEY>>>());

        if (!buttonBindings[key].ContainsKey(type))
            buttonBindings[key].Add(type, new Dictionary<object, List<IM_ON_KEY>>());

        if (!buttonBindings[key][type].ContainsKey(target))
            buttonBindings[key][type].Add(target, new List<IM_ON_KEY>());

        buttonBindings[key][type][target].Add(callback);
    }

    /// <summary>
    /// Same bottom-up pruning as UnbindKey.
    /// </summary>
    public static void UnbindButton(string key, IM_PRESS_TYPE type, object target, IM_ON_KEY callback)
    {
        if (!buttonBindings.ContainsKey(key))
            return;

        if (!buttonBindings[key].ContainsKey(type))
            return;

        if (!buttonBindings[key][type].ContainsKey(target))
            return;

        buttonBindings[key][type][target].Remove(callback);

        if (buttonBindings[key][type][target].Count == 0)
            buttonBindings[key][type].Remove(target);

        if (buttonBindings[key][type].Count == 0)
            buttonBindings[key].Remove(type);

        if (buttonBindings[key].Count == 0)
            buttonBindings.Remove(key);
    }

    /// <summary>
    /// Passes the polled axis value to every callback bound to the axis, across all targets.
    /// </summary>
    public static void InvokeAxis(string key, float val)
    {
        if (!axisBindings.ContainsKey(key))
            return;

        List<List<IM_ON_AXIS>> lists = new List<List<IM_ON_AXIS>>(axisBindings[key].Values);

        for (int i = 0; i < lists.Count; i++)
            for (int c = 0; c < lists[i].Count; c++)
                lists[i][c](val);
    }

    public static void BindAxis(string key, object target, IM_ON_AXIS callback)
    {
        if (!axisBindings.ContainsKey(key))
            axisBindings.Add(key, new Dictionary<object, List<IM_ON_AXIS>>());

        if (!axisBindings[key].ContainsKey(target))
            axisBindings[key].Add(target, new List<IM_ON_AXIS>());

        axisBindings[key][target].Add(callback);
    }

    public static void UnbindAxis(string key, object target, IM_ON_AXIS callback)
    {
        if (!axisBindings.ContainsKey(key))
            return;

        if (!axisBindings[key].ContainsKey(target))
            return;

        axisBindings[key][target].Remove(callback);

        if (axisBindings[key][target].Count == 0)
            axisBindings[key].Remove(target);

        if (axisBindings[key].Count == 0)
            axisBindings.Remove(key);
    }

    /// <summary>
    /// Unlike the key, button and axis dispatchers, this one skips null entries in the callback
    /// lists.
    /// </summary>
    public static void InvokeMouseButton(int button, IM_MOUSE_PRESS_TYPE type)
    {
        Dictionary<IM_MOUSE_PRESS_TYPE, Dictionary<object, List<IM_ON_MOUSE>>> target;
        if (!mouseBindings.TryGetValue(button, out target))
            return;

        Dictionary<object, List<IM_ON_MOUSE>> output;
        if (!target.TryGetValue(type, out output))
            return;

        List<List<IM_ON_MOUSE>> list = new List<List<IM_ON_MOUSE>>(output.Values);
        for (int i = 0; i < list.Count; i++)
        {
            List<IM_ON_MOUSE> o = list[i];
            for (int j = 0; j < o.Count; j++)
                if (o[j] != null)
                    o[j]();
        }
    }

    /// <summary>
    /// Looks up each level with TryGetValue and creates it when missing, matching BindKey's
    /// behaviour.
    /// </summary>
    public static void BindMouseButton(int button, IM_MOUSE_PRESS_TYPE type, object target, IM_ON_MOUSE callback)
    {
        Dictionary<IM_MOUSE_PRESS_TYPE, Dictionary<object, List<IM_ON_MOUSE>>> bindings;
        if (!mouseBindings.TryGetValue(button, out bindings))
        {
            bindings = new Dictionary<IM_MOUSE_PRESS_TYPE, Dictionary<object, List<IM_ON_MOUSE>>>();
            mouseBindings.Add(button, bindings);
        }

        Dictionary<object, List<IM_ON_MOUSE>> binding;
        if (!bindings.TryGetValue(type, out binding))
        {
            binding = new Dictionary<object, List<IM_ON_MOUSE>>();
            bindings.Add(type, binding);
        }

        List<IM_ON_MOUSE> callbacks;
        if (!binding.TryGetValue(target, out callbacks))
        {
            callbacks = new List<IM_ON_MOUSE>();
            binding.Add(target, callbacks);
        }

        callbacks.Add(callback);
    }

    public static void UnbindMouseButton(int button, IM_MOUSE_PRESS_TYPE type, object target, IM_ON_MOUSE callback)
    {
        if (!mouseBindings.ContainsKey(button))
            return;

        if (!mouseBindings[button].ContainsKey(type))
            return;

        if (!mouseBindings[button][type].ContainsKey(target))
            return;

        mouseBindings[button][type][target].Remove(callback);

        if (mouseBindings[button][type][target].Count == 0)
            mouseBindings[button][type].Remove(target);

        if (mouseBindings[button][type].Count == 0)
            mouseBindings[button].Remove(type);

        if (mouseBindings[button].Count == 0)
            mouseBindings.Remove(button);
    }

    /// <summary>
    /// Written only by Update, so GetMouseDelta returns the value from the latest Update.
    /// </summary>
    static Vector2 mouseLastPosition, mouseDelta;

    public static Vector2 GetMouseDelta()
    {
        return mouseDelta;
    }

    public static Vector2 GetMousePosition()
    {
        // Input.mousePosition is a Vector3 in screen pixels; the implicit conversion to Vector2
        // drops z.
        return Input.mousePosition;
    }

    /// <summary>
    /// These wrappers read Unity's input state directly and do not use the binding tables.
    /// </summary>
    public static bool IsMouseButtonDown(int b)
    {
        return Input.GetMouseButtonDown(b);
    }

    public static bool IsMouseButton(int b)
    {
        return Input.GetMouseButton(b);
    }

    public static bool IsMouseButtonUp(int b)
    {
        return Input.GetMouseButtonUp(b);
    }

    public static bool IsAnyKeyPressed()
    {
        return Input.anyKey;
    }

    public static bool IsAnyKeyDown()
    {
        return Input.anyKeyDown;
    }
    #endregion

}
