/*
 * Holds UI sound clips and plays the play and collect clips through SoundManager.PlaySFX.
 */
using UnityEngine;

public class SpaceAudio : MonoBehaviour
{
    private SoundConnection scAmbientSpace;

    [Header("UI sounds")]
    [SerializeField]
    public AudioClip settings;
    [SerializeField]
    public AudioClip play;
    [SerializeField]
    public AudioClip collect;

    void Start()
    {   
    }

    public void StartAmbientSpace()
    {   
    }

    /// <summary>
    /// Used by the overview scene's switch to gameplay.
    /// </summary>
    public void PlayButton()
    {
        SoundManager.PlaySFX(play);
    }
    
    public void CollectButton()
    {
        SoundManager.PlaySFX(collect);
    }

}
