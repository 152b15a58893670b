using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Counts the placed sections, shows the count and judges how close each placement came to the
/// previous limit.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public int currentScore;
    public Text pointsText;

    [SerializeField]
    private float perfectMargin = 0.03f;
    [SerializeField]
    private ParticleSystem scoreLandingParticles;

    /// <summary>
    /// Counts the placed section; a width within perfectMargin of the previous limit is perfect,
    /// which BuildingManager reads right after this call.
    /// </summary>
    public void CheckAccuracy(float previousMax, float width)
    {
        currentScore++;
        pointsText.text = currentScore.ToString();

        if (Mathf.Abs(previousMax - width) <= perfectMargin)
        {
            GameplayManager.get.buildingManager.isPerfect = true;
            GameplayManager.get.audioManager.PlayStackPerfectSound();
        }
        else
        {
            GameplayManager.get.audioManager.PlayStackSound();
        }
    }

    public void ParticleScoreLanding()
    {
        scoreLandingParticles.Play();
    }

    /// <summary>
    /// Tilts the points text 10 degrees and back three times; the even loop count leaves it
    /// where it started.
    /// </summary>
    public void ShakeText()
    {
        pointsText.transform.DOLocalRotate(Vector3.forward * 10f, .05f, RotateMode.FastBeyond360).SetRelative().SetLoops(6, LoopType.Yoyo);
    }
}
