/*
 * UpdateText rebuilds the whole text on each call, so it has to be called again after the tasks
 * change; a null targetTasks empties it.
 */
using System.Linq;
using System.Text;
using UnityEngine;

namespace Refugees.Common.Events
{
    /// <summary>
    /// Shows the player's tasks on text, one line each, highest priority first.
    /// </summary>
    public class UIGameTaskManager : MonoBehaviour
    {
        [System.NonSerialized]
        public GameTasks targetTasks;

        public UIText text;

        public void UpdateText()
        {
            StringBuilder builder = new StringBuilder();
            if (targetTasks != null)
            {
                // OrderByDescending is a stable sort, so tasks of equal priority keep their
                // GetTasks order.
                foreach (GameTask task in targetTasks.GetTasks().OrderByDescending(t => t.priority))
                {
                    builder.AppendLine(task.text);
                }
            }
            text.text = builder.ToString();
        }
    }
}
