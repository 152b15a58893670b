/*
 * Two buttons toggle vibration and sound, and the choices are kept in DbManager's userSettings.
 * Each toggle flips its stored flag, then sets the icon on the button's first child to match.
 * Start calls both with start set to true, which only applies the stored values and does not flip
 * them. One musicMuted flag controls both music and sound effects.
 */
using GalnoDor;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject OpenedSettingsPanel;

    [SerializeField]
    private Sprite allowVibration;
    [SerializeField]
    private Sprite allowMusic;
    [SerializeField]
    private Sprite muteVibration;
    [SerializeField]
    private Sprite muteMusic;

    [SerializeField]
    private GameObject ButVibr;
    [SerializeField]
    private GameObject ButMusic;

    private void Start()
    {
        AllowSound(true);
        AllowVibration(true);
    }

    public void OpenSettingsMenu()
    {
        OpenedSettingsPanel.SetActive(!OpenedSettingsPanel.activeInHierarchy);
    }

    public void AllowVibration(bool start = false)
    {
        // When start is true the flag is left as it is, so only the icon is refreshed.
        if (!start) DbManager.get.userSettings.allowVibration = !DbManager.get.userSettings.allowVibration;
        ButVibr.transform.GetChild(0).GetComponent<Image>().sprite = DbManager.get.userSettings.allowVibration ? allowVibration : muteVibration;
    }

    public void AllowSound(bool start = false)
    {
        if (!start) DbManager.get.userSettings.musicMuted = !DbManager.get.userSettings.musicMuted;
        // This flag has the opposite sense to allowVibration: true means muted, so it selects the
        // mute sprite.
        ButMusic.transform.GetChild(0).GetComponent<Image>().sprite = DbManager.get.userSettings.musicMuted ? muteMusic : allowMusic;
        SoundManager.MuteMusic(DbManager.get.userSettings.musicMuted);
        // Sound effects follow the music flag because there is no separate setting for them.
        SoundManager.MuteSFX(DbManager.get.userSettings.musicMuted);
    }
    public void AllowSoundGameplay()
    {
        // Applies only the music mute and leaves sound effects as they are.
        SoundManager.MuteMusic(DbManager.get.userSettings.musicMuted);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
