/*
 * Runs the scene's main flow and acts as the hub that other components reach through the static
 * get property, which finds and caches the instance. On start it opens the rank and main panels,
 * counts the session, fades in from black, shows the currencies, flags full exposed cakes and
 * builds the current final topping hidden. When the rocket ends, PlaceFinalTopping commits the
 * pending HC and reveals that topping. Scene changes load build index 2 for the orbit view and
 * build index 1 to play again.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using GalnoDor;
using GameAnalyticsSDK;

/// <summary>
/// Game manager, controls the points and main gameplay
/// </summary>
public class GameplayManager : MonoBehaviour
{
	// Singleton
	private static GameplayManager _singleton;
	public static GameplayManager get
	{
		get
		{
			if (!_singleton)
				_singleton = FindObjectOfType<GameplayManager>();
			return _singleton;
		}
	}

    [Header("Public References")]
    
    public CameraMovement mainCam; // Reference of the camera

    public ScoreManager scoreManager; // Reference of the score manager

    public Parallax parallax; // Reference of parallax

	public BuildingManager buildingManager; // Reference of building manager

	public VfxManager vfxManager; // Reference of the VFX Manager needed in this scripts

	public AudioManager audioManager; // Reference of the audio manager

    public MainPanel mainPanel;

    public RankPanel rankPanel;

    public SettingsPanel settingsPanel;
    public CakePanel cakePanel;



    [SerializeField]
    private Text[] orbits;
    [SerializeField]
    private GameObject fullCakeNotification;


    public ResultsPanel resultsPanel;


    [Header("Transition Elements")]
    public FinalToppingView currentFinalTopping;
    public CakeView currentCakeView;

    [SerializeField]
    private Text rewardText;


    [SerializeField]
    private Text distanceText;

	//The reference of canvas UI
	[SerializeField]
	private RectTransform canvas;

	public FinalToppingView[] finalToppingPrefabs;

	public Sprite[] imagesByRank;

    [Header("Tutorial")]
    [SerializeField]
    public DragToMove dragTutorial;

    [Header("Debug")]
    [SerializeField]
    private Sprite defaultObject;
    [SerializeField]
    private Sprite defaultContainer;

    [SerializeField]
    public Image fadePanel;
    
    [SerializeField]
    public float transitionDuation;

    //height that the camera is going to move
    float cameraHeight;

    AsyncOperation sceneLoading;
    void Start()
    {
        rankPanel.gameObject.SetActive(true);
        DbManager.get.userSettings.partidaNumber++;
        mainPanel.gameObject.SetActive(true);

        fadePanel.color = Color.black;
        fadePanel.DOFade(0, transitionDuation);

        CurrencyManager.get.ShowCurrency();

        // This is the full visible height of the orthographic camera, twice its size.
        cameraHeight =(2f * Camera.main.orthographicSize);

        fullCakeNotification.SetActive(CheckFullExposedCakes());

        GameAnalytics.NewProgressionEvent( GAProgressionStatus.Start , "game");

        MakeOrReplaceFinalTopping(DbManager.get.GetCurrentTopping());
    }

    IEnumerator PreLoadOverView()
    {
        // After two real-time seconds, scene 2 starts loading in the background. It is held from
        // activating until allowSceneActivation is set to true.
        yield return new WaitForSecondsRealtime ( 2 );
        sceneLoading =  SceneManager.LoadSceneAsync(2);
        sceneLoading.allowSceneActivation = false;
    }

    /// <summary>
    /// The HC earned during the run is committed before the topping is shown.
    /// </summary>
    public void PlaceFinalTopping()
    {
        rankPanel.gameObject.SetActive(true);
        CurrencyManager.get.SaveTempCurrency("HC");
        currentFinalTopping.gameObject.SetActive(true);
    }

    /// <summary>
    /// The old topping is destroyed first. The new prefab is the one whose object name equals the
    /// topping's idName; First throws InvalidOperationException when none matches, which is caught
    /// and logged. The new topping stays inactive until PlaceFinalTopping.
    /// </summary>
    public void MakeOrReplaceFinalTopping (FinalTopping topping)
    {
        if ( currentFinalTopping != null )
            Destroy ( currentFinalTopping.gameObject );

        try
        {
            currentFinalTopping = Instantiate(finalToppingPrefabs.First(x => x.gameObject.name.Equals(topping.idName)));
        }
        catch ( InvalidOperationException )
        {
            Debug.LogError ( "No hay ningún prefab referenciado con nombre " + topping.idName );
        }
        currentFinalTopping.Setup(topping);
        currentFinalTopping.gameObject.SetActive(false);
    }


    public void SwapToOrbitScene()
    {
        get.audioManager.OrbitButton();
        CurrencyManager.get.HideCurrency();
        // The orbit scene loads only once the fade panel is fully opaque.
        fadePanel.DOFade(1, transitionDuation).OnComplete(() =>
        {
            SceneManager.LoadScene(2);
        });
    }

    public void PlayAgain()
    {
        SceneManager.LoadScene(1);
        get.audioManager.PlayButton();
    }

    public bool CheckFullExposedCakes()
    {
        List<ExposedCake> cakes = DbManager.get.exposedCakes;
        DateTime currentTime = DateTime.Now;
        for ( int i = 0; i < cakes.Count; i++)
        {
            TimeSpan timespan = (currentTime - cakes[i].lastHarvest);
            // Income since the last harvest is capped at maxCapacity. At 10 per hour with capacity
            // 50, six hours gives 60, which is clamped to 50, so the cake is full; 4.5 hours gives
            // 45, so it is not.
            int amountGenerated = (int)Mathf.Clamp((float)timespan.TotalHours * cakes[i].incomePerHour, 0, cakes[i].maxCapacity);

            // Returns on the first full cake found.
            if (amountGenerated == cakes[i].maxCapacity)
                return true;
        }
        return false;
    }
}
