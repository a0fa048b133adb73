/*
 * Draws a group on the world map: a known group shows its own sprite and an unknown one shows the
 * default sprite. The choice is made in Start and made again on every MAP_UPDATE from the world
 * event group, which the component listens to from Start until OnDestroy. Hovering over a known
 * group that has a "group_type" property shows a hint with its localized type and pawn count.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Refugees.Game.Controllers
{
    public class WorldPGRenderer : MonoBehaviour, IListener
    {
        public WPGController controller;
        public WorldPG target;
        public Sprite defaultSprite;

        public SpriteRenderer renderer;
        static Color knownColor = Color.white;
        /// <summary>
        /// Both colours are white, so only the sprite shows whether a group is known.
        /// </summary>
        static Color unknwonColor = Color.white;

        void Start()
        {
            if (this.controller != null && this.controller.IsKnown)
            {
                this.SetSprite(this.target.target.sprite);
                this.SetColor(knownColor);
            }
            else
            {
                this.SetSprite(this.defaultSprite);
                this.SetColor(unknwonColor);
            }

            MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        }

        void OnDestroy()
        {
            MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        }

        public void SetSprite(Sprite sprite)
        {
            // Both setters do nothing without an assigned SpriteRenderer.
            if (this.renderer != null)
            {
                this.renderer.sprite = sprite;
            }
        }

        public void SetColor(Color color)
        {
            if (this.renderer != null)
            {
                this.renderer.color = color;
            }
        }

        /// <summary>
        /// React on events.
        /// </summary>
        public void OnNotify(EventID ev)
        {
            // Without a controller all events are ignored; only MAP_UPDATE is handled.
            if (this.controller == null)
            {
                return;
            }

            if (ev == EVENTS.MAP_UPDATE)
            {
                if (this.controller.IsKnown)
                {
                    this.SetSprite(this.target.target.sprite);
                    this.SetColor(knownColor);
                }
                else
                {
                    this.SetSprite(this.defaultSprite);
                    this.SetColor(unknwonColor);
                }
            }
        }

        void OnMouseOver()
        {
            var standaloneInputManager = StandaloneInput.instance;

            // Any UI element under the pointer suppresses the hint, so hovering over the world
            // does not show through menus.
            if (standaloneInputManager != null && 
                standaloneInputManager.GetPointerData() != null && 
                standaloneInputManager.GetPointerData().hovered != null && 
                standaloneInputManager.GetPointerData().hovered.Count > 0)
            {
                return;
            }

            // Unknown groups give no hint, so their type is not shown.
            if (!this.controller.IsKnown)
            {
                return;
            }

            // Groups without "group_type" show no hint.
            if (this.target.target.properties.HasProperty("group_type"))
            {
                LText typeLText = LocalizationManager.GetLText(this.target.target.properties.GetPropertyValue<Tag>("group_type"));
                int stackSize = this.target.target.pawns.Count;
                // The "group_info_f" text takes the localized type and the number of pawns in the
                // group; three pawns give a stack size of 3.
                LText ltext = new LText("group_info_f", typeLText, stackSize);

                Canvas c = CanvasExtension.GetCanvas();

                Vector2 movePos;
                // Get the position on the canvas that we want to move to.
                movePos = UIUtility.GetCanvasPositionFromScreen(Input.mousePosition, c);
                
                // do whatever is needed to the position, e.g. scaling depending on the canvas
                movePos.x *= c.transform.localScale.x;
                movePos.y *= c.transform.localScale.y;
                // then move the UI element to the new position.

                ContextHintHelper.Instance.ShowHint(this.gameObject, movePos, new ContextMenuItem(ltext));
            }
        }
    }
}
