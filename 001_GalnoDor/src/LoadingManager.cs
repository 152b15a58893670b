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

        // Holds the loaded scene back so the bar can finish filling before the switch.
        loading.allowSceneActivation = false;

        // The bar always takes 2 seconds, whatever loadingDuration says, and activation waits for
        // it.
        DOTween.To(() => foregroundLoader.fillAmount, x => foregroundLoader.fillAmount = x, 1, 2f).SetEase(Ease.Linear).OnComplete(() => loading.allowSceneActivation = true);

        //GameAnalytics Game Starts
        GameAnalytics.Initialize();
    }
}
