/*
 * Shows a draggable debug window for an ActionsHighway, with the current action in green, the list
 * from GetActions in yellow, and actions that stopped being current fading out in red. The outer
 * class owns a hidden component created in its constructor and kept across scenes. That component
 * polls the target in Update and draws in OnDrawGUI, and the outer OnDrawGUI forwards to it until
 * Dispose destroys it.
 */
using UnityEngine;
using System.Collections.Generic;



namespace Refugees.Util
{
    public class ActionsHighwayDebuger : IDebugGUI
    {
        class _ActionsHighwayDebuger_ : MonoBehaviour
        {
            public ActionsHighway m_target;
            /// <summary>
            /// Full-size window rect, used to restore m_windowRect after collapsing.
            /// </summary>
            public Rect windowRect;

            /// <summary>
            /// Live window rect that GUI.Window moves and resizes.
            /// </summary>
            public Rect m_windowRect;

            public Vector2 scrollView = Vector2.zero;


            public bool hide = false;

            class fadeItem
            {
                public string info;
                public float timer ;
            } 

            /// <summary>
            /// Action seen as current on the previous Update; on the first frame the current action
            /// differs, this action is moved into the fade list.
            /// </summary>
            HighwayAction lastCurrent = null;

            List<fadeItem> _fadeItems = new List<fadeItem>();

            Color fadeItemsStartColor = new Color(1, 0, 0, 1);
            Color fadeItemDeathColor = new Color(1, 0, 0, 0);
            float fadeItemDeathTime = 1f;

            void Update()
            {
                for (int i = 0; i < _fadeItems.Count; i++)
                {
                    _fadeItems[i].timer+=Time.deltaTime;
                    if(_fadeItems[i].timer>= fadeItemDeathTime)
                    {
                        // The i-- after RemoveAt stops the next item, which shifts into slot i,
                        // from being skipped.
                        _fadeItems.RemoveAt(i--);
                    }
                }

                var current = (HighwayAction)m_target.currentAction;
                if (lastCurrent!=null)
                {
                    if(current!= lastCurrent)
                    {
                        var fad = new fadeItem();
                        fad.info = GetActionFormat(lastCurrent);
                        fad.timer = 0;
                        _fadeItems.Add(fad);

                        lastCurrent = null;
                    }
                }
                

                // A null current leaves lastCurrent null after the check above, so the green row
                // shows none.
                if(current!=null)
                    lastCurrent = current;

                actions = m_target.GetActions();
                actions.Reverse();
            }

            public string GetActionFormat(HighwayAction action)
            {
                return string.Format("{0} {1} parent {2}", action.GetType().Name, action.internalName, action._parentTrigger != null ? action._parentTrigger.dataID : "none");
            }

            private void PrintAction(HighwayAction action)
            {

                GUILayout.Label(action == null? "none" : GetActionFormat(action));
            }

            List<ActionsHighway._HighwayAction> actions = new List<ActionsHighway._HighwayAction>();
            private void OnWindow(int id)
            {
                if (GUI.Button(new Rect(m_windowRect.width - 20, 2, 14, 14), "-"))
                {
                    if(!hide)
                    {
                        hide = true;
                        m_windowRect.width = 60;
                        m_windowRect.height = 30;
                        // Collapses to 60 by 30 and keeps the right edge at the full window's
                        // right edge: for x 100 and width 300, x becomes 340.
                        m_windowRect.x =  windowRect.x+windowRect.width - 60;


                    }
                    else
                    {
                        hide = false;
                        m_windowRect.width = windowRect.width;
                        m_windowRect.height = windowRect.height;
                        // Expanding moves x back left by the width difference, so 340 returns to
                        // 100.
                        m_windowRect.x = m_windowRect.x -windowRect.width + 60;

                    }
                }

                if(hide)
                {
                    GUI.DragWindow();
                    return;
                }


                scrollView = GUILayout.BeginScrollView(scrollView);


                for (int i = 0; i < _fadeItems.Count; i++)
                {
                    // Alpha fades linearly with age, so an item 0.5 s into its 1 s lifetime draws
                    // at alpha 0.5.
                    GUI.color = Color.Lerp(fadeItemsStartColor, fadeItemDeathColor, _fadeItems[i].timer / fadeItemDeathTime);
                    GUILayout.Label(_fadeItems[i].info);
                }

                GUI.color = Color.green;
                PrintAction(lastCurrent);
                GUI.color = Color.yellow;
                foreach (var x in actions)
                {
                    PrintAction((HighwayAction)x);
                    
                }



                GUILayout.EndScrollView();

                GUI.DragWindow();
            }

            public void OnDrawGUI()
            {
                // GUI.Window only works during an OnGUI pass, so this call must come from one; the
                // window id is fixed at 0.
                m_windowRect = GUI.Window(0, m_windowRect, OnWindow, "Actions Highway Debuger");

            }
        }

       
        _ActionsHighwayDebuger_ m_script;

        public ActionsHighwayDebuger(Rect rect, ActionsHighway target)
        {
            var gameObject = new GameObject("_ah_debugger_");
            GameObject.DontDestroyOnLoad(gameObject);

            m_script = gameObject.AddComponent<_ActionsHighwayDebuger_>();

            m_script.windowRect = rect;
            m_script.m_windowRect = rect;
            m_script.m_target = target;
        }

        public void Dispose()
        {
            // After this, OnDrawGUI draws nothing, because m_script is null.
            GameObject.Destroy(m_script.gameObject);
            m_script = null;
        }

        public void OnDrawGUI()
        {
            if(m_script!=null)
                m_script.OnDrawGUI();
        }
    }
}
