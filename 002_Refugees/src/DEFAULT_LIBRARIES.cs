/// <summary>
/// Holds fixed string names for the libraries the game looks up, as compile-time constants.
/// </summary>
public static class DEFAULT_LIBRARIES
{
    public const string TRIGGERS_LIB = "TriggersLib";
    public const string RESOURCES_LIB = "ResourcesLib";
    public const string GAME_PRESETS_LIB = "GamePresetsLib";

    public const string UI = "Ui";

    public const string CURSORS_LIB = "CursorsLib";

}
