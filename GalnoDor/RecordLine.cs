/*
 * Marks the high-score line. Any collider entering its trigger moves the explosion to that
 * collider's x, plays it, and fades the line.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RecordLine : MonoBehaviour
{   
    public Text recordText;
    public Text highScoreText;
    public ParticleSystem explosionParticles;
    public ParticleSystem dustParticles;
    public SpriteRenderer lines;

    void OnTriggerEnter(Collider col)
    {
        Vector3 particlesDestination = explosionParticles.transform.position;
        particlesDestination.x = col.transform.position.x;
        explosionParticles.transform.position = particlesDestination;

        explosionParticles.Play();
        FadeLine();
    }

    /// <summary>
    /// Stops the dust and fades the lines and both texts over 0.5 s.
    /// </summary>
    public void FadeLine()
    {
        dustParticles.Stop();
        
        lines.DOFade(0f,.5f);
        recordText.DOFade(0,.5f);
        highScoreText.DOFade(0,.5f);
    }
}
