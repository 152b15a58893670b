/*
 * Holds the clips for rocket stacking, currency pickup and UI, and plays each one through
 * SoundManager when asked. At Start the stored user setting mutes or unmutes music and sound
 * effects together, so one flag controls both channels.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("Rocket sounds")]
    [SerializeField] public  AudioClip stackBlock;
    [SerializeField] public  AudioClip stackBlockPerfect;

    [Header("Currency")]
    [SerializeField] public  AudioClip collectCurrency;

    [Header("UI sounds")]
    [SerializeField] public  AudioClip settings;
    [SerializeField] public  AudioClip menus;
    [SerializeField] public  AudioClip arrow;
    [SerializeField] public  AudioClip cancel;
    [SerializeField] public  AudioClip play;
    [SerializeField] public  AudioClip orbitMap;

    SoundConnection scAmbient;
    SoundConnection scAmbientSpace;
    SettingsPanel sett;

    void Awake()
    {

    }

    void Start()
    {
        AllowSound();
    }

    /// <summary>
    /// Only Start calls this, so a setting changed later has no effect here unless this is called
    /// again.
    /// </summary>
    void AllowSound()
    {
        if (GalnoDor.DbManager.get.userSettings.musicMuted == false)
        {
            SoundManager.MuteMusic(false);
            SoundManager.MuteSFX(false);
        }
        else
        {
            SoundManager.MuteMusic(true);
            SoundManager.MuteSFX(true);
        }
    }

    #region Specific Sounds

    public void PlayStackSound()
    {
        // Every play call passes the same fixed arguments apart from the clip and asks for no
        // ducking, so a new sound method should follow this pattern.
        SoundManager.PlaySFX(stackBlock, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }

    public void PlayStackPerfectSound()
    {
        SoundManager.PlaySFX(stackBlockPerfect, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }


    public void PlayButton()
    {
        SoundManager.PlaySFX(play, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }

    public void OrbitButton()
    {
        SoundManager.PlaySFX(orbitMap, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }

    public void MenuButton()
    {
        SoundManager.PlaySFX(menus, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }

    public void ArrowButton()
    {
        SoundManager.PlaySFX(arrow, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }

    public void CollectCurrency()
    {
        SoundManager.PlaySFX(collectCurrency, false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
    }
    #endregion 
}
