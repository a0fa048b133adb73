/*
 * Binds a PawnsGroup to its world walker and renderer, and runs the group's turn by attaching the
 * behaviour on StartTurn and detaching it on EndTurn. IsKnown keeps a "known" flag in the group's
 * properties.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Types;
using UnityEngine;
using Refugees.Game.Entities;

namespace Refugees.Game.Controllers
{
    public class WPGController : MonoBehaviour
    {
        PawnsGroup m_target;
        public PawnsGroup Target
        {
            get
            {
                return this.m_target;
            }

            set
            {
                // The setter also hands the group to groupComponent, so groupComponent must be
                // assigned before Target is set.
                this.m_target = value;
                this.groupComponent.target = value;
            }
        }
        public WPGBehaviour behaviourComponent;
        public WorldPG groupComponent;
        public WorldPGRenderer rendererComponent;
        public bool updateController = false;
        
        /// <summary>
        /// Reads false when there is no group or no "known" property. The setter creates the
        /// property on first write and does nothing without a group.
        /// </summary>
        public bool IsKnown
        {
            get
            {
                if (this.Target == null)
                {
                    return false;
                }

                if (this.Target.properties.HasProperty("known"))
                {
                    return this.Target.properties.GetPropertyValue<bool>("known");
                }

                return false;
            }

            set
            {
                if (this.Target == null)
                {
                    return;
                }

                if (!this.Target.properties.HasProperty("known"))
                {
                    this.Target.properties.AddProperty("known", value);
                }
                else
                {
                    this.Target.properties.SetPropertyValue("known", value);
                }
            }
        }

        void Awake()
        {
            // Copies whatever Target holds when Awake runs; later changes reach groupComponent
            // through the setter.
            this.groupComponent.target = this.Target;
        }
        
        public virtual void StartTurn()
        {
            this.behaviourComponent.Attach(this);
        }

        public virtual void EndTurn()
        {
            this.behaviourComponent.Detach();
        }
    }
}
