/*
 * Controls the overview scene. Awake fades in from black, Start sends a web request and shows the
 * offline message if it fails, and SwapToGameplay fades out before loading scene index 1. The cake
 * views reach minMinutesToHarvest and audioManager through get.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

public class OverviewManager : MonoBehaviour {
    
    private static OverviewManager _singleton;
    
    [SerializeField]
    private Transform scrollView;
    [SerializeField]
    private Image fadePanel;
    float transitionDuration = 1;

    public float minMinutesToHarvest = 1f;

    [SerializeField]
    private Text noInetMessage;
    [SerializeField]
    private ShowcaseManager orbitManager;

    public SpaceAudio audioManager;

    [SerializeField]
    private ParticleSystem newSatPrefab;

    /// <summary>
    /// Finds the scene's OverviewManager on first use, or again after the cached one is destroyed,
    /// and caches it.
    /// </summary>
    public static OverviewManager get
    {
        get
        {
            if (!_singleton)
            {
                _singleton = FindObjectOfType<OverviewManager>();
            }

            return _singleton;
        }
    }

    private void Awake()
    {
        fadePanel.color = Color.black;
        fadePanel.DOFade(0, transitionDuration);
    }

    public void SwapToGameplay()
    {   
        CurrencyManager.get.HideCurrency(false);
        audioManager.PlayButton();
        // The scene loads only when the 0.4 s fade to black completes.
        fadePanel.DOFade(1, .4f).OnComplete(()=> SceneManager.LoadScene(1));
    }

    IEnumerator FallBackLoading()
    {
        yield return new WaitForSecondsRealtime(3f);
        SceneManager.LoadScene(1);
    }

    public void CheatDetection()
    {
        Debug.LogError("Detected Time cheat!");
    }

    

    void Start()
    {   
        StartCoroutine(InternetCheck());
    }
    
    private IEnumerator InternetCheck(Action callback = null)
    {
        using UnityWebRequest request = UnityWebRequest.Get("http://google.com" );

        yield return request.Send();
 
        if( request.error != null  )
        {
            noInetMessage.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// The smoke effect is spawned as a child of the given cake, so it moves and is destroyed with
    /// it.
    /// </summary>
    public void NewSatSmoke(Transform newCake)
    {   
        Instantiate(newSatPrefab, newCake.position, newCake.rotation, newCake);
    }
}
