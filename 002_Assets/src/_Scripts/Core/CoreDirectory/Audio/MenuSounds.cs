using UnityEngine;

/// <summary>
/// The menus' sounds, played through the SoundManager: one PlayableSoundObject per ESound, and the button sounds
/// found by their object's name. Energy item sounds follow ShopMakePurchase: the item with id N plays N + 4.
/// </summary>
public class MenuSounds : MonoBehaviour {

    public enum ESound {
        Click,
        ClickBack,
        LevelBarUpdate,
        LevelUp,
        ShopMakePurchase,
        EnergyItem1,
        EnergyItem2,
        EnergyItem3,
        EnergyItem4,
        ShopPurchasePlayer,
        ShopCoachAccountant,
        ShopCoachSkills,
        ShopCoachFitness
    }

    private static MenuSounds s_instance;

    /// <summary>
    /// Indexed by (int)ESound, so the order must follow the enum; a missing or null entry only logs
    /// a warning.
    /// </summary>
    public PlayableSoundObject[] m_sounds = new PlayableSoundObject[0];
    public PlayableSoundObject[] m_buttonSounds = new PlayableSoundObject[0];

    private void Awake() {
        // The last MenuSounds awakened serves the static calls; before any has, Play and
        // PlayButtonSound do nothing.
        s_instance = this;
    }

    public static void Play(ESound sound) {
        if (s_instance == null) return;

        int index = (int)sound;
        if (index < 0 || index >= s_instance.m_sounds.Length || s_instance.m_sounds[index] == null) {
            Debug.LogWarning("(MenuSounds) : No sound for " + sound);
            return;
        }
        s_instance.m_sounds[index].PlaySound();
    }

    public static void PlayButtonSound(string soundName) {
        if (s_instance == null) return;

        foreach (PlayableSoundObject sound in s_instance.m_buttonSounds) {
            // Matched by GameObject name; the first match plays.
            if (sound.name == soundName) {
                sound.PlaySound();
                return;
            }
        }
        Debug.LogWarning("(MenuSounds) : No button sound " + soundName);
    }
}
