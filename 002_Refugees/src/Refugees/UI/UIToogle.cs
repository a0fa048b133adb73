/*
 * Button that flips an on/off state on each interactable click and shows that state by swapping
 * the icon sprite and switching the icon and background tints between on and off colors. Setting
 * ToggleOn and calling either Toggle overload both go through the same visual update.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Refugees.UI
{
    public class UIToogle : UIButton
    {
        bool m_toggle = false;

        public bool ToggleOn
        {
            get
            {
                return m_toggle;
            }
            set
            {
                Toggle(value);
            }
        }

        public Sprite iconImageOn;
        public Sprite iconImageOff;

        public UnityEngine.UI.Image iconImage;

        public Color toggleColorOn = Color.white;
        public Color toggleColorOff = new Color(0.5f, 0.5f, 0.5f, 1f); 

        public Color toggleIconColorOn = Color.white;
        public Color toggleIconColorOff = new Color(0.5f, 0.5f, 0.5f, 1f); 
        protected override void Awake()
        {
            // Starts in the off look to match m_toggle's initial false; the icon keeps its own
            // color until the first Toggle.
            base.Awake();

            if (iconImage != null)
                iconImage.sprite = iconImageOff;

            this.image.color = toggleColorOff;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (interactable==false)
                return;

            // The state flips before the base click runs, so base click handling sees the new
            // value.
            Toggle();

            base.OnPointerClick(eventData);
        }

        public void Toggle()
        {
            Toggle(!m_toggle);
        }

        public void Toggle(bool val)
        {


            // Visuals are reapplied even when val equals the current state.
            m_toggle = val;

            if (m_toggle)
            {
                if (iconImage != null)
                {
                    iconImage.color = toggleIconColorOn;
                    iconImage.sprite = iconImageOn;
                }
                    this.image.color = toggleColorOn;
            }
            else
            {
                if (iconImage != null)
                {
                    iconImage.color = toggleIconColorOff;
                    iconImage.sprite = iconImageOff;
                }
                   
                

                this.image.color = toggleColorOff;
            }


        }
    }


}
