/*
 * Base for the per-group turn logic that a WPGController attaches. Attach stores the controller
 * and loads the group's numbered trigger strings, while Detach and OnMeetOtherGroup are empty
 * hooks for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Refugees.Game.Controllers
{
    public abstract class WPGBehaviour : MonoBehaviour
    {
        public string[] triggers = new string[0];

        protected WPGController target
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds the name from i, then increments i and hands the name back through str, so each
        /// call moves on to the next index.
        /// </summary>
        bool HasPropertyNext(Common.Types.Properties properties, ref int i, ref string str, string form)
        {
            if (properties.HasProperty(str = string.Format(form, i++)))
            {
                return true;
            }

            return false;
        }

        public virtual void Attach(WPGController controller)
        {
            Util.RDEBUG.ASSERT(controller == null, "Controller you are trying to attach is NULL!");
            this.target = controller;
            Entities.PawnsGroup group = this.target.Target;

            // read triggers from properties
            List<string> triggers = new List<string>();

            int i = 0;
            string str = null;

            // Reads trigger_0, trigger_1 and so on, stopping at the first missing index; with
            // trigger_0, trigger_1 and trigger_3 present, only the first two are read.
            while (HasPropertyNext(group.properties, ref i, ref str, "trigger_{0}"))
            {
                Common.Types.Property prop = group.properties.GetProperty(str);
                string trigger = prop.GetValue<string>();
                triggers.Add(trigger);
            }
            
            // A group without trigger properties keeps the prefab's triggers.
            if (triggers.Count > 0)
            {
                this.triggers = triggers.ToArray();
            }
        }

        public virtual void Detach()
        {
        }

        public virtual void OnMeetOtherGroup(WPGController other)
        {
            
        }
    }
}
