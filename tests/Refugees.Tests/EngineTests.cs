/*
 * Checks two engine-facing game classes without booting the game. CoroutinesInvoker must advance a
 * coroutine only as EngineHost runs frames or passes time. InputManager must call a bound handler
 * only for its key and press type, and only once a frame has run. The input manager is started
 * through its private static Init, as the engine would start it, and the input test removes its
 * bindings in finally because they live in static state after the test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// The engine stand-in's part in the game's own engine-facing classes: frames resume coroutines, pressed keys reach
    /// the input manager's bindings. No boot: each class is joined as the game joins it.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Logs at three points (at once, after one frame, after half a second) so the test can
        /// tell how far a frame or a wait moved the coroutine.
        /// </summary>
        static IEnumerator Steps(List<string> log)
        {
            log.Add("started");
            yield return null;
            log.Add("next frame");
            yield return new WaitForSeconds(0.5f);
            log.Add("waited");
        }

        [Fact]
        public void CoroutinesInvoker_RunsCoroutineAcrossFrames_OnlyWhenFramesRun()
        {
            CoroutinesInvoker.Init();
            var log = new List<string>();

            CoroutinesInvoker.InvokeCoroutine(Steps(log));
            // The first step runs inside InvokeCoroutine itself, before any frame.
            Assert.Equal(new[] { "started" }, log);

            EngineHost.RunFrame();
            Assert.Equal(new[] { "started", "next frame" }, log);

            // 0.4 seconds falls short of the 0.5 second wait; 0.2 more makes 0.6 and lets the last
            // step run.
            EngineHost.Wait(0.4f);
            Assert.Equal(2, log.Count);
            EngineHost.Wait(0.2f);
            Assert.Equal(new[] { "started", "next frame", "waited" }, log);
        }

        /// <summary>The engine starts the manager through its [RuntimeInitializeOnLoadMethod], once per process.</summary>
        static void StartInputManager()
        {
            // Init is private, so it is called by reflection, and only when no InputManager object
            // exists, so a second test does not start a second manager.
            if (Object.FindObjectOfType<InputManager>() == null)
                typeof(InputManager).GetMethod("Init", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        [Fact]
        public void InputManager_CallsBoundKeyHandler_WhenThatKeyIsPressed()
        {
            StartInputManager();
            int down = 0, up = 0;
            IM_ON_KEY onDown = () => down++, onUp = () => up++;
            var owner = new object();
            InputManager.BindKey(KeyCode.J, IM_PRESS_TYPE.DOWN, owner, onDown);
            InputManager.BindKey(KeyCode.J, IM_PRESS_TYPE.UP, owner, onUp);
            try
            {
                // Nothing is bound to K, so pressing it first shows that other keys leave both
                // counters alone.
                EngineHost.PressKey(KeyCode.K);
                EngineHost.Wait(0.1f);
                EngineHost.PressKey(KeyCode.J);
                // A press takes effect only when a frame runs: right after PressKey the DOWN
                // handler has not been called.
                Assert.Equal(0, down);

                EngineHost.RunFrame();
                Assert.Equal((1, 0), (down, up));
                EngineHost.Wait(0.1f);
                // The release arrives during the following wait and calls the UP handler once.
                Assert.Equal((1, 1), (down, up));

                InputManager.UnbindKey(KeyCode.J, IM_PRESS_TYPE.DOWN, owner, onDown);
                EngineHost.PressKey(KeyCode.J);
                EngineHost.Wait(0.1f);
                // With DOWN unbound, another press reaches only the UP handler: up goes to 2 and
                // down stays at 1.
                Assert.Equal((1, 2), (down, up));
            }
            finally
            {
                InputManager.UnbindKey(KeyCode.J, IM_PRESS_TYPE.DOWN, owner, onDown);
                InputManager.UnbindKey(KeyCode.J, IM_PRESS_TYPE.UP, owner, onUp);
            }
        }
    }
}
