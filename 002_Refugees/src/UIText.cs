/*
 * Text component whose displayed string can come from a localized text entry instead of the
 * serialized text, optionally in upper case. While enabled it subscribes to localization changes
 * and refreshes its geometry and material when the language switches.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.UI;

[AddComponentMenu("UI/UIText")]
public class UIText : Text
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name localizationID.
    /// </summary>
    [SerializeField, HideInInspector, FormerlySerializedAs("localizationID")]
    private LText m_localizationID = new LText();
    public LText localizationID
    {
        get { return m_localizationID; }
        set {
            m_localizationID = value;
            // Send graphic dirty even empty string :
            UpdateGeometry();
            UpdateMaterial();
            GraphicUpdateComplete();
        }
    }

    public bool onlyCapitals;
    public bool ignoreLocalization;

    public void SetColor(UnityEngine.Color color)
    {
        this.color = color;
    }
    public override string text
    {
        get
        {
            if (ignoreLocalization)
                return base.text;


            if (localizationID != null)
            {
                // Localizable entries need an id; non-localizable entries are read whatever their
                // id.
                if((localizationID.localizable && !string.IsNullOrEmpty(localizationID.id)) || !localizationID.localizable)
                {
                    string local = localizationID.GetText();
                    // An empty lookup clears the stored text and returns before the upper-case
                    // step.
                    if (string.IsNullOrEmpty(local))
                        return m_Text = string.Empty;
                    else
                        m_Text = localizationID.GetText();
                }
            }
            
            
            if (m_Text != null&&onlyCapitals)
                return m_Text.ToUpper();

            return m_Text;
        }
        set
        {
            base.text = value;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    
        // This subscription is paired with the removal in OnDisable, so a disabled component gets
        // no updates.
        LocalizationManager.onLocalizationChangedEvent += OnLocalizationChanged;
    }


    protected override void OnDisable()
    {
    
        base.OnDisable();
        LocalizationManager.onLocalizationChangedEvent -= OnLocalizationChanged;

    }

    void OnLocalizationChanged()

    {
        if (string.IsNullOrEmpty(localizationID.id))
            return;

        // Runs the getter, which refreshes m_Text from the localization, then writes the result
        // back through the setter.
        text = text;
        UpdateGeometry(); 
        UpdateMaterial();
        GraphicUpdateComplete();
    }

}
