/*
 * Runs an in-game debug console as one persistent component. While enabled it copies every Unity
 * log message into its history, and the static Print and Log calls reach it through instance,
 * dropping text when none is enabled. Update keeps a smoothed frame time and reads
 * Ctrl+F10/F11/F12 to change the time scale. OnDrawGUI, its IDebugGUI draw hook, slides the panel
 * open, shows stats and recent lines, and runs the typed line through DEBUG_COMMAND.AllCommands on
 * Return.
 */
using Refugees.Common.Types;
using Refugees.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public enum DEBUG_CONSOLE_SHOW_MODE : int
{
    NONE = 0x00,
    SMALL = 0x02,
    FULL = 0x04
}

public class DebugConsole : MonoBehaviour, Refugees.Util.IDebugGUI
{
    #region Timings

    private float memoryUsed;

    private float deltaTime;
    private float msec;
    private float fps;

    private string perfomanceText;

    /// <summary>
    /// minSpeed stays above zero, so Update's division by Time.timeScale never divides by zero.
    /// </summary>
    private float minSpeed = 0.0001f;
    private float normalSpeed = 1.0f;
    private float maxSpeed = 16.0f;
    private float speedStep = 0.25f;

    #endregion

    private bool hide = false;

    public static DebugConsole instance { get; private set; }

    private List<string> lastInputs = new List<string>();
    private int showLastInputsAmount = 3;

    private Rect windowLayout;

    private Vector2 scrollView;

    private string consoleInput = string.Empty;
    private string lastCommand = string.Empty;
    private string lastLog = string.Empty;

    #region Singleton target method

    public static void Init()
    {
        if (instance != null) return;

        // Adding the component enables it at once, and OnEnable then sets instance;
        // DontDestroyOnLoad keeps the object across scene loads.
        DontDestroyOnLoad(new GameObject("_debug_console_", typeof(DebugConsole)));
    }

    private void OnEnable()
    {
        Application.logMessageReceived += Application_logMessageReceived;

        instance = this;
    }

    private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
    {
        // A string binds to the Log(format, args) overload with no args, so the text is kept as is
        // and braces in it are not parsed.
        Log(condition);
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= Application_logMessageReceived;
        instance = null;
    }

    #endregion

    public DEBUG_CONSOLE_SHOW_MODE showMode = DEBUG_CONSOLE_SHOW_MODE.SMALL;

    /// <summary>
    /// Each branch returns so one call moves exactly one step; without the returns SMALL would run
    /// on through FULL to NONE.
    /// </summary>
    private void ToggleMode()
    {
        if (showMode == DEBUG_CONSOLE_SHOW_MODE.NONE)
        {
            showMode = DEBUG_CONSOLE_SHOW_MODE.SMALL;
            return;
        }

        if (showMode == DEBUG_CONSOLE_SHOW_MODE.SMALL)
        {
            showMode = DEBUG_CONSOLE_SHOW_MODE.FULL;
            return;
        }

        if (showMode == DEBUG_CONSOLE_SHOW_MODE.FULL)
        {
            showMode = DEBUG_CONSOLE_SHOW_MODE.NONE;
            return;
        }
    }

    private void Update()
    {
        // Time.deltaTime is scaled, so dividing by timeScale gives real time: at timeScale 2 and a
        // smoothed delta of 0.0333, msec is 16.7 and fps 60.
        msec = (deltaTime * 1000.0f) / Time.timeScale;
        fps = (1.0f / deltaTime) * Time.timeScale;
        perfomanceText = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        // Each frame closes a tenth of the gap to the new delta, which steadies the shown numbers.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        if (hide) return;

        // Ctrl+F12 and Ctrl+F11 step the scale by speedStep; Ctrl+F10 sets half of maxSpeed (8),
        // and releasing F10 while Ctrl is still held returns to 1.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F12))
        {
            SetTimeScale(Time.timeScale + speedStep);
            Log("TimeScale = " + Time.timeScale);
        }
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F11))
        {
            SetTimeScale(Time.timeScale - speedStep);
            Log("TimeScale = " + Time.timeScale);
        }
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F10))
        {
            SetTimeScale(maxSpeed / 2.0f);
            Log("TimeScale = " + Time.timeScale);
            return;
        }
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyUp(KeyCode.F10))
        {
            SetTimeScale(normalSpeed);
            Log("TimeScale = " + Time.timeScale);
            return;
        }
    }

    private void SetTimeScale(float value)
    {
        Time.timeScale = Mathf.Clamp(value, minSpeed, maxSpeed);
    }

    public void OnDrawGUI()
    {
        if (hide) return;

        if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.F2)
        {
            ToggleMode();
        }

        windowLayout.x = 0;
        windowLayout.y = 0;
        windowLayout.width = Screen.width;

        if (showMode == DEBUG_CONSOLE_SHOW_MODE.NONE)
        {
            // Each call closes 10·deltaTime of the gap to the target height, e.g. 20% of it at a
            // deltaTime of 0.02.
            windowLayout.height = Mathf.Lerp(windowLayout.height, 0, Time.deltaTime * 10.0f);
        }
        else if (showMode == DEBUG_CONSOLE_SHOW_MODE.SMALL)
        {
            windowLayout.height = Mathf.Lerp(windowLayout.height, Screen.height / 3, Time.deltaTime * 10.0f);
        }
        else if (showMode == DEBUG_CONSOLE_SHOW_MODE.FULL)
        {
            windowLayout.height = Mathf.Lerp(windowLayout.height, Screen.height, Time.deltaTime * 10.0f);
        }

        GUI.color = Refugees.Util.DebugGUI.backgroundColor;
        GUI.DrawTexture(windowLayout, Texture2D.whiteTexture);

        GUILayout.BeginArea(windowLayout);

        GUI.color = Refugees.Util.DebugGUI.color;

        GUILayout.Label(string.Format("{0}", Application.productName));

        if (fps < 20.0) GUI.color = Color.red;
        else if (fps < 30.0) GUI.color = Color.yellow;
        else GUI.color = Color.green;

        GUI.color = Color.white;

        GUILayout.Label(perfomanceText);

        GUILayout.Label(string.Format("Time Scale {0}", Time.timeScale.ToString("#0.00")));

        GUILayout.Label("Press \"F1\" to toggle debug ui");
        GUILayout.Label("Press \"F2\" to toggle debug console");

        scrollView = GUILayout.BeginScrollView(scrollView);

        // "spawn wolf 3" gives key "spawn" and parameters {"wolf", "3"}; with no space parameters
        // stays null, and the command receives null as its args.
        string[] args = consoleInput.Split(' ');
        string key = args[0];

        string[] parameters = null;
        if (args.Length > 1)
        {
            parameters = new string[args.Length - 1];
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = args[i + 1];
            }
        }

        for (int i = 0; i < showLastInputsAmount; i++)
        {
            // Shows the newest lines, oldest first: with 5 entries and an amount of 3 the indexes
            // are 2, 3, 4; with 1 entry the negative ones are skipped.
            int newIndex = (lastInputs.Count - 1) - (showLastInputsAmount - 1) + i;
            if (newIndex < 0) continue;

            if (DEBUG_COMMAND.AllCommands.ContainsKey(key)) GUI.contentColor = Color.green;
            else GUI.contentColor = Color.red;

            string message = lastInputs[newIndex].Insert(0, "~ ");

            GUILayout.Label(message);
        }

        GUILayout.EndScrollView();

        if (DEBUG_COMMAND.AllCommands.ContainsKey(key)) GUI.color = Color.green;
        else if (consoleInput.Length > 0) GUI.color = Color.red;
        else GUI.color = Color.yellow;

        GUI.backgroundColor = Refugees.Util.DebugGUI.backgroundColor * 0.5f;
        GUI.color = Color.white;

        consoleInput = GUILayout.TextField(consoleInput);

        if ((Event.current.type & EventType.KeyDown) != 0)
        {
            if (consoleInput.Length > 0 && Event.current.keyCode == KeyCode.Return)
            {
                // The echo goes to lastInputs with the other printed lines; the Up arrow brings back
                // the typed line itself.
                Print(string.Format("user: \"{0}\"", consoleInput));
                lastCommand = consoleInput;
                // An unknown key is echoed but runs nothing.
                if (DEBUG_COMMAND.AllCommands.ContainsKey(key))
                {
                    DEBUG_COMMAND.AllCommands[key].Invoke(parameters);
                }

                consoleInput = string.Empty;
            }
            else if (lastCommand.Length > 0 && Event.current.keyCode == KeyCode.UpArrow)
            {
                consoleInput = lastCommand;
            }
            else if (Event.current.keyCode == KeyCode.DownArrow)
            {
                // Only one earlier line is kept, so Down just clears the field.
                consoleInput = string.Empty;
            }

        }

        GUILayout.EndArea();
    }

    public static void Print(string value)
    {
        if (instance == null) return;
        Log(value);
    }

    public static void Print(string format, params object[] args)
    {
        if (instance == null) return;
        // The result goes to Print(string), so braces in the formatted text are not formatted a
        // second time.
        Print(string.Format(format, args));
    }

    public void log(string format, params object[] args)
    {
        // With no args the format is used verbatim, so plain text containing braces does not
        // throw.
        string message = (args != null && args.Length > 0) ? string.Format(format, args) : format;

        Refugees.Game.RefugeesGame.Log(message);

        lastLog = message;
        // The history only grows here; nothing trims it.
        lastInputs.Add(message);
    }

    public static void Log(string format, params object[] args)
    {
        if (instance == null) return;
        instance.log(format, args);
    }


    public static void Log(object obj)
    {
        if (instance == null) return;
        // The "{0}" format turns obj into its ToString text; a null obj logs an empty line.
        instance.log("{0}", obj);
    }

    /// <summary>
    /// The whole exception is logged; its text includes any inner exceptions.
    /// </summary>
    public static void Log(Exception e)
    {
        // A null exception logs nothing.
        if (e == null) return;

        Log((object)e);
    }

    private void OnApplicationQuit()
    {
        log("Stop logging");
    }
}
