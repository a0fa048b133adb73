/*
 * Starts a music clip through MusicController, with optional looping and cross-fade, then
 * completes at once without waiting for playback. The clip name, fade and loop flag are saved and
 * restored under matching keys.
 */
using Refugees;
using Refugees.EditorAttributes;
using Refugees.Sound;
using FastSerialization;

/// <summary>
/// Plays music
/// </summary>
public class PlayMusicAction : HighwayAction
{
    /// <summary>
    /// Name of the clip
    /// </summary>
    [EditInEditor]
    public string clip { get; set; }

    /// <summary>
    /// If set to non-zero it will cross fade playing
    /// </summary>
    [EditInEditor]
    public float crossFade { get; set; }

    /// <summary>
    /// Should looping
    /// </summary>
    [EditInEditor]
    public bool loop { get; set; }

    public PlayMusicAction(string clip, bool loop,float crossFade)
    {
        this.clip = clip;
        this.crossFade = crossFade;
        this.loop = loop;
    }

    /// <summary>
    /// Defaults for editor-created actions: empty clip name, no loop, no fade.
    /// </summary>
    public PlayMusicAction() : this(string.Empty, false, 0f)
    {
    }

    public override void Invoke()
    {
        base.Invoke();
        // Only an exact 0 selects the overload without a fade time; any other value, even a tiny
        // or negative one, is passed as the fade.
        if (crossFade != 0f)
        {
            MusicController.Play(clip, loop, crossFade);
        }
        else
        {
            MusicController.Play(clip, loop);
        }
        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map.Strings["clip"] = clip;
        map.Floats["crossFade"] = crossFade;
        map.Bools["loop"] = loop;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        clip = map.Strings["clip"];
        crossFade = map.Floats["crossFade"];
        loop = map.Bools["loop"];
    }
}
