/*
 * Settings window for resolution, fullscreen, language, sound and music volume, and cloud quality.
 * Show copies the current SETTINGS into original and target fields and syncs the controls to them.
 * The control callbacks change only the target fields, except that volume changes are heard at
 * once. Apply writes the targets into SETTINGS, applies and saves them, and broadcasts events;
 * Hide without a prior Apply restores the original volumes, language and cloud setting. Dropdown
 * indices match the order of Screen.resolutions and of the localization ID list.
 */
using UnityEngine;
using Refugees.UI;
using UnityEngine.UI;
using System.Collections.Generic;
using Refugees.Game;
using Refugees.Sound;

public class SettingsMenu : MonoBehaviour, IWindow
{
    public Dropdown resolutionDropdown;
    public Dropdown languageDropdown;

    public UIToogle fullScreenToogle;
    public UIToogle goodCloudsToogle;
    public Scrollbar soundScrollbar;
    public Scrollbar musicScrollbar;
    public UIButton applyButton;
    public UIButton hideButton;

    private bool didChange = false;

    private float targetSoundVolume;
    private float targetMusicVolume;
    private int targetResolutionWidth;
    private int targetResolutionHeight;
    private bool targetFullscreen;
    private int targetRefreshRate;
    private string targetLanguageID;
    private bool targetGoodClouds;

    /// <summary>
    /// Captured in Show. Hide restores from them, Apply compares clouds against them, and the
    /// windowed resolution lookup uses them.
    /// </summary>
    private float originalSoundVolume;
    private float originalMusicVolume;
    private int originalResolutionWidth;
    private int originalResolutionHeight;
    private bool origianlFullescreen;
    private int originalRefreshRate;
    private string originalLanguageID;
    private bool originalGoodClouds;

    private bool didApply = false;

    /// <summary>
    /// The cast throws InvalidCastException if this object's transform is not a RectTransform.
    /// </summary>
    public UnityEngine.RectTransform transform
    {
        get { return (RectTransform)base.transform; }
    }

    /// <summary>
    /// Returns the Screen.resolutions index for the dropdown. In fullscreen it looks for the
    /// current display mode; in a window, for the saved original size and refresh rate. If neither
    /// matches it tries the exact current display mode, then the same width and height at any
    /// refresh rate, and finally index 0.
    /// </summary>
    private int GetCurrentResolutionID()
    {
        int width, height, refresh;
     
        if(Screen.fullScreen)
        {
            width = Screen.currentResolution.width;
            height = Screen.currentResolution.height;
            refresh = Screen.currentResolution.refreshRate;
        }
        else
        {
            width = originalResolutionWidth;
            height = originalResolutionHeight;
            refresh = originalRefreshRate;
        }

        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            var res = Screen.resolutions[i];
            if (width == res.width && height == res.height && refresh == res.refreshRate)
            {
                return i;
            }
        }

        width = Screen.currentResolution.width;
        height = Screen.currentResolution.height;
        refresh = Screen.currentResolution.refreshRate;

        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            var res = Screen.resolutions[i];
            if (width == res.width && height == res.height && refresh == res.refreshRate)
            {
                return i;
            }
        }

        // The refresh rate is ignored here, so a mode with the same size but another rate still
        // matches.
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            var res = Screen.resolutions[i];
            if (width == res.width && height == res.height)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Index of the current language in the ID list, in the same order that UpdateDropdowns uses.
    /// Returns 0 when there is no current localization and throws if the current id is not listed.
    /// </summary>
    private int GetCurrentLocalizationID()
    {
        List<string> localizationIDs = new List<string>();
        LocalizationDataUtil.GetLocalizationsIDs(localizationIDs);
        if (LocalizationManager.GetCurrent() == null) return 0;
        for (int i = 0; i < localizationIDs.Count; i++)
        {
            if (localizationIDs[i] == LocalizationManager.GetCurrent().id)
            {
                return i;
            }
        }
        throw new System.Exception(string.Format("Coudn't find a match for current locations. Localization count {0}", localizationIDs.Count));
    }

    void Awake()
    {
        // The dropdowns are filled before any listeners are added, so setting their values here
        // fires no settings callbacks.
        UpdateDropdowns();

        resolutionDropdown.onValueChanged.AddListener(OnChangeResolution);
        languageDropdown.onValueChanged.AddListener(OnChangeLanguage);
        fullScreenToogle.onClick.AddListener(OnChangeFullscreen);
        goodCloudsToogle.onClick.AddListener(OnChangeGoodClouds);
        soundScrollbar.onValueChanged.AddListener(OnChangeSoundVolume);
        musicScrollbar.onValueChanged.AddListener(OnChangeMusicVolume);
        applyButton.onClick.AddListener(Apply);
        hideButton.onClick.AddListener(Hide);
    }

    void UpdateDropdowns()
    {
        // 屏幕分辨率Dropdown选项设置
        resolutionDropdown.ClearOptions();
        var reso = Screen.resolutions;
        List<Dropdown.OptionData> forResolution = new List<Dropdown.OptionData>();
        for (int i = 0; i < reso.Length; i++)
        {
            var res = reso[i];
            // One entry per Screen.resolutions element, in order, so a dropdown index is also an
            // array index.
            forResolution.Add(new Dropdown.OptionData(res.ToString()));
        }
        resolutionDropdown.AddOptions(forResolution);

        // refreshing resolutions dropdown current value
        var currentResolutionID = GetCurrentResolutionID();
        resolutionDropdown.value = currentResolutionID;
        resolutionDropdown.RefreshShownValue();

        // 語言Dropdown選項設置
        languageDropdown.ClearOptions();
        List<Dropdown.OptionData> forLanguage = new List<Dropdown.OptionData>();
        List<string> languageIDs = new List<string>();

        // 讀取所有可用語言
        LocalizationDataUtil.GetLocalizationsIDs(languageIDs);
        for (int i = 0; i < languageIDs.Count; i++)
        {
            string path;
            LocalizationDataUtil.GetLocalizationPath(languageIDs[i], out path);
            LocalizationData data;
            // Each language file is loaded only for its display name. A failed load throws, which
            // stops the dropdown setup.
            if (!LocalizationDataUtil.LoadFile(path, out data))
            {
                throw new System.Exception(LocalizationDataUtil.GetError());
            }
            forLanguage.Add(new Dropdown.OptionData(data.name));
        }
        
        // refreshing lang Dropdown current value
        languageDropdown.AddOptions(forLanguage);
        // Can throw if the current language is missing from the list.
        languageDropdown.value = GetCurrentLocalizationID();
        languageDropdown.RefreshShownValue();
    }

    //面板回調
    void OnChangeResolution(int i)
    {
        // Valid because the options were built from this same array; volume and resolution changes
        // raise didChange.
        var resolution = Screen.resolutions[i];
        this.targetResolutionWidth = resolution.width;
        this.targetResolutionHeight = resolution.height;
        this.targetRefreshRate = resolution.refreshRate;
        didChange = true;
    }

    void OnChangeLanguage(int i)
    {
        List<string> localizationsIDs = new List<string>();
        LocalizationDataUtil.GetLocalizationsIDs(localizationsIDs);
        this.targetLanguageID = localizationsIDs[i];
    }

    void OnChangeSoundVolume(float v)
    {
        // The new volume is heard at once; Hide rolls it back if Apply was not called.
        SoundController.SetVolume(v);
        this.targetSoundVolume = v;
        didChange = true;
    }

    void OnChangeMusicVolume(float v)
    {
        MusicController.SetVolume(v);
        this.targetMusicVolume = v;
        didChange = true;
    }

    void OnChangeFullscreen()
    {
        didChange = true;
        // Flips the target instead of reading the toggle, so it depends on Show having set the
        // target to match the toggle.
        this.targetFullscreen = !this.targetFullscreen;
    }

    void OnChangeGoodClouds()
    {
        didChange = true;
        this.targetGoodClouds = !this.targetGoodClouds;
    }

    /// <summary>
    /// Writes every target into SETTINGS, applies them, reloads the main config and saves it. The
    /// window stays open; didApply stops a later Hide from rolling back.
    /// </summary>
    public void Apply()//套用設定
    {
        SETTINGS.language = this.targetLanguageID;
        SETTINGS.soundVolume = this.targetSoundVolume;
        SETTINGS.musicVolume = this.targetMusicVolume;
        SETTINGS.width = this.targetResolutionWidth;
        SETTINGS.height = this.targetResolutionHeight;
        SETTINGS.fullScreen = this.targetFullscreen;
        SETTINGS.refreshRate = this.targetRefreshRate;
        SETTINGS.goodClouds = this.targetGoodClouds;
        SETTINGS.Apply();

        CONFIG_LOADER.FillConfig(CONFIG_LOADER.MAIN_CONFIG);

        RefugeesGame.SaveConfig();

        didApply = true;
        // Compared with the snapshot from Show, so a second Apply in the same session compares
        // against Show's values again.
        if (originalGoodClouds != targetGoodClouds)
        {
            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.SETTINGS_GOOD_CLOUDS_CHANGED);
        }

        // in case language changed
        MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
    }

    public void Hide()
    {
        // Resolution and fullscreen reach SETTINGS only through Apply, so only the values changed
        // live are restored.
        if (!didApply)
        {
            // stating setting is cancelled
            SETTINGS.soundVolume = originalSoundVolume;
            SETTINGS.musicVolume = originalMusicVolume;
            SETTINGS.language = originalLanguageID;
            SETTINGS.goodClouds = originalGoodClouds;

            SoundController.SetVolume(originalSoundVolume);
            MusicController.SetVolume(originalMusicVolume);
            LocalizationManager.SetLocalization(originalLanguageID);
        }

        gameObject.SetActive(false);
        if(onHide != null)
        {
            onHide();
        }
    }

    public void Show()
    {
        // Both snapshots come from the same GetSettings call, so the targets start equal to the
        // originals.
        didApply = false;
        SETTINGS.GetSettings(ref originalResolutionWidth, ref originalResolutionHeight, ref originalRefreshRate, ref origianlFullescreen,
            ref originalSoundVolume, ref originalMusicVolume, ref originalLanguageID, ref originalGoodClouds);
        SETTINGS.GetSettings(ref targetResolutionWidth, ref targetResolutionHeight, ref targetRefreshRate, ref targetFullscreen,
            ref targetSoundVolume, ref targetMusicVolume, ref targetLanguageID, ref targetGoodClouds);

        // Rebuilt on every show. With listeners now attached, setting the dropdown and scrollbar
        // values below can fire the callbacks, which write the same values back into the targets.
        UpdateDropdowns();

        var resolutionID = GetCurrentResolutionID();
        resolutionDropdown.value = resolutionID;
        resolutionDropdown.RefreshShownValue();

        var localizationID = GetCurrentLocalizationID();
        languageDropdown.value = localizationID;
        languageDropdown.RefreshShownValue();

        soundScrollbar.value = originalSoundVolume;
        musicScrollbar.value = originalMusicVolume;

        fullScreenToogle.Toggle(origianlFullescreen);
        goodCloudsToogle.Toggle(originalGoodClouds);

        gameObject.SetActive(true);
        if (onShow != null)
        {
            onShow();
        }
    }

    public void BindOnShow(System.Action action)
    {
    }

    public void BindOnHide(System.Action action)
    {
    }

    /// <summary>
    /// Assigned by callers. Show calls onShow after activating the window; Hide calls onHide after
    /// deactivating it.
    /// </summary>
    public System.Action onShow;
    public System.Action onHide;
}
