/*
 * Keeps one WPGController per pawns group, keyed by the group's InstanceID. The active manager is
 * exposed through the static instance, set in OnEnable and cleared in OnDisable. Controllers are
 * created from a prefab, looked up, listed and destroyed here.
 */
using Refugees.Common.Abstract;
using Refugees.Game.Entities;
using System.Collections.Generic;
using UnityEngine;
using Refugees.UI;
using Refugees.Common.Events;
using Refugees.Util;

namespace Refugees.Game.Controllers
{
    public class WorldPGManager : MonoBehaviour
    {
        Dictionary<string, WPGController> controllers = new Dictionary<string, WPGController>();

        public static WorldPGManager instance
        {
            get;
            private set;
        }

        void OnEnable()
        {
            WorldPGManager.instance = this;
        }

        void OnDisable()
        {
            WorldPGManager.instance = null;
        }

        public WPGController CreateController(PawnsGroup group, GameObject prefab)
        {
            GameObject controllerGameObj = Instantiate(prefab);
            WPGController controller = controllerGameObj.GetComponent<WPGController>();
            controller.Target = group;
            // Dictionary.Add throws if a controller for this InstanceID already exists.
            this.controllers.Add(group.InstanceID, controller);

            return controller;
        }

        public bool ControllerExist(string group)
        {
            return this.controllers.ContainsKey(group);
        }

        public bool DestroyController(string group)
        {
            if (this.controllers.ContainsKey(group))
            {
                WPGController controller = this.controllers[group];
                // The controller leaves the map and its behaviour is detached through EndTurn
                // before the GameObject is destroyed; MAP_UPDATE then lets renderers refresh.
                this.controllers.Remove(group);
                controller.EndTurn();
                GameObject.Destroy(controller.gameObject);

                MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
                return true;
            }

            return false;
        }

        public WPGController GetController(string group)
        {
            WPGController controller;
            // Returns null for an unknown group.
            this.controllers.TryGetValue(group, out controller);
            return controller;
        }

        public List<WPGController> GetAllControllers()
        {
            // Returns a copy, so callers may destroy controllers while looping over it.
            return new List<WPGController>(this.controllers.Values);
        }
    }
}
