/// <summary>
/// What a sound is, for the SoundManager's separate mute settings of sound effects and music.
/// </summary>
public enum ESoundType {
    /// <summary>
    /// Each kind follows its own mute setting in the SoundManager.
    /// </summary>
    SoundEffect,
    Music
}
