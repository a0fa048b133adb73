using System;
using Refugees.Common.Types;

namespace Refugees.Game.UI
{
    /// <summary>
    /// Scaled bar showing where an IntAttribute stands between its min and max, with the
    /// attribute's name on label. A null targetAttribute shows an empty bar.
    /// </summary>
    public class UIIntAttributeBar : UIScaledBar
    {
        [NonSerialized]
        public IntAttribute targetAttribute;
        [NonSerialized]
        public LText localizationID;

        public UIText label;

        public override void UpdateBar()
        {
            float value = 0f;
            if (targetAttribute != null && targetAttribute.maxValue > targetAttribute.minValue)
                value = (float)(targetAttribute.GetValue() - targetAttribute.minValue) / (targetAttribute.maxValue - targetAttribute.minValue);

            // SetValue redraws through this method, so the bars are drawn once the stored value
            // matches.
            if (value != GetValue())
            {
                SetValue(value);
                return;
            }

            base.UpdateBar();

            if (label != null && localizationID != null)
                label.localizationID = localizationID;
        }
    }
}
