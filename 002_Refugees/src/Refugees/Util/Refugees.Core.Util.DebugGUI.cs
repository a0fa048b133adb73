/*
 * Hosts debug overlays: Init builds the one DebugGUI and a hidden persistent object whose OnGUI
 * draws every attached IDebugGUI element in order, resetting the GUI colours before each. Drawing
 * starts hidden, and F1, bound through InputManager, flips it. Callers attach and detach elements
 * through GetInstance, and Terminate removes the F1 binding. The shared skin is built once, on the
 * first draw, from a copy of the current GUI skin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Refugees.Util
{
    public class DebugGUI
    {
        #region Utility Methods

        /// <summary>
        /// These are the static defaults every element starts from on each draw, so changing them
        /// restyles all overlays.
        /// </summary>
        public static UnityEngine.GUISkin defaultSkin = null;
        public static Color color = Color.white;
        public static Color backgroundColor = new Color(0f, 0.25f, 0.10f, 0.85f);
        public static Color contentColor = Color.white;

        #endregion

        private class _guiBehaviour : MonoBehaviour
        {
            public DebugGUI m_target;

            private void OnGUI()
            {
                UnityEngine.GUI.skin = GetDefaultGUISkin();

                // The skin is set before the hide check, so it is built on the first OnGUI even
                // while the overlays are hidden.
                if (m_target.m_hide) return;

                foreach (IDebugGUI gui in m_target.m_elements)
                {
                    // The colours are reset per element, so one element's GUI.color changes do not
                    // carry into the next.
                    GUI.color = color;
                    GUI.backgroundColor = backgroundColor;
                    GUI.contentColor = contentColor;
                    gui.OnDrawGUI();
                }
            }

        }

        //======================
        #region Private Members

        private static DebugGUI m_instance;
        private DebugGUI._guiBehaviour _behaviour;
        private bool m_hide;
        private List<IDebugGUI> m_elements = new List<IDebugGUI>();
        #endregion
        //======================

        public static void Init()
        {
            // A second Init only logs and leaves the existing instance and binding as they are.
            if (m_instance != null)
            {
                RDEBUG.LOG("DebugGUI is already initialized!");
                return;
            }

            m_instance = new DebugGUI();

            m_instance._behaviour = new GameObject("_debug_gui_").AddComponent<_guiBehaviour>();
            m_instance._behaviour.m_target = m_instance;

            GameObject.DontDestroyOnLoad(m_instance._behaviour.gameObject);

            // Starts hidden; the first F1 press shows the overlays.
            m_instance.m_hide = true;

            InputManager.BindKey(KeyCode.F1, IM_PRESS_TYPE.DOWN, m_instance, m_instance.ToogleDraw);
        }

        public static GUISkin GetDefaultGUISkin()
        {
            if (defaultSkin == null)
            {
                // Instantiate copies the current skin so the edits below leave the built-in one
                // unchanged; later calls return the cached copy.
                defaultSkin = GameObject.Instantiate(GUI.skin);

                defaultSkin.label.normal.background = null;
                defaultSkin.label.normal.textColor = Color.white;

                defaultSkin.box.normal.background = Texture2D.whiteTexture;
                defaultSkin.textArea.normal.background = Texture2D.whiteTexture;

                defaultSkin.textField.normal.background = Texture2D.whiteTexture;
                defaultSkin.textField.hover.background = Texture2D.whiteTexture;
                defaultSkin.textField.active.background = Texture2D.whiteTexture;

                defaultSkin.window.onActive.background = Texture2D.whiteTexture;
                defaultSkin.window.onActive.textColor = contentColor;

                defaultSkin.window.onFocused.background = Texture2D.whiteTexture;
                defaultSkin.window.onFocused.textColor = contentColor;

                defaultSkin.window.onHover.background = Texture2D.whiteTexture;
                defaultSkin.window.onHover.textColor = contentColor;

                defaultSkin.window.onNormal.background = Texture2D.whiteTexture;
                defaultSkin.window.onNormal.textColor = contentColor;

                defaultSkin.window.onNormal.background = Texture2D.whiteTexture;
                defaultSkin.window.onNormal.textColor = contentColor;

                defaultSkin.window.active.background = Texture2D.whiteTexture;
                defaultSkin.window.hover.background = Texture2D.whiteTexture;
                defaultSkin.window.normal.background = Texture2D.whiteTexture;

            }

            return defaultSkin;
        }

        public void ToogleDraw()
        {
            m_hide = !m_hide;
        }


        public static DebugGUI GetInstance()
        {
            return m_instance;
        }

        public void Attach(IDebugGUI gui)
        {
            // Elements draw in attach order; attaching the same one twice draws it twice, and
            // Detach removes one occurrence.
            m_elements.Add(gui);
        }

        public void Detach(IDebugGUI gui)
        {
            m_elements.Remove(gui);
        }

        public bool IsHidden()
        {
            return m_hide;
        }

        public static void Terminate()
        {
            // Needs Init to have run first, since it reads m_instance.
            InputManager.UnbindKey(KeyCode.F1, IM_PRESS_TYPE.DOWN, m_instance, m_instance.ToogleDraw);
        }
    }
}
