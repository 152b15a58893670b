/*
 * Loads the scene at build index 1 in the background while a bar fills linearly over
 * loadingDuration. Activation is held until the fill tween completes, so the scene switches only
 * after the bar is full.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    [SerializeField] private Image foregroundLoader;
    [SerializeField] private float maxWidth;
    [SerializeField] private float loadingDuration = 1f;

    private void Start()
    {
        AsyncOperation loading = SceneManager.LoadSceneAsync(1);

        loading.allowSceneActivation = false;

        // Activation waits for the bar to fill.
        DOTween.To(() => foregroundLoader.fillAmount, x => foregroundLoader.fillAmount = x, 1, loadingDuration).SetEase(Ease.Linear).OnComplete(() => loading.allowSceneActivation = true);

        //GameAnalytics Game Starts
        GameAnalytics.Initialize();
    }
}
