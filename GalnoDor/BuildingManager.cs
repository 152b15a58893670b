/*
 * Runs the stacking loop of the cake game. NextPreSection creates a section that pulses in scale
 * above the stack, and a tap calls PlaceSection to freeze it. The frozen width is scored and
 * becomes the target for the next pulse. Once a placed width falls under the minimum, GameEnd
 * either drops the final topping or knocks the cake down and reloads the scene. Awake must choose
 * the cake before Start, because Start reads preSectionPrefab from it. Update also orbits the
 * rainbow particle around a point under the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using GameAnalyticsSDK;
using GalnoDor;

public class BuildingManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private Vector3 initialSectionScale;
    [SerializeField]
    private float minimumSectionScale;
    /// <summary>
    /// Vertical step between sections; Background also reads it for spacing.
    /// </summary>
    public float sectionsHeight;
    [HideInInspector]
    public float initialMaxScale;
    [SerializeField]
    private Ease easeType;
    [SerializeField]
    public float currentHeight;
    [SerializeField]
    public float initialHeight;
    public float sectionScaleTime = 1f;

    /// <summary>
    /// Width of the last placed section, which caps how wide the next pulse grows.
    /// </summary>
    [HideInInspector]
    public float currentMaxScale = 1;
    [SerializeField]
    public float scaleSpeedIncrement = 0.01f;

    [SerializeField]
    private CameraMovement mainCam;
    public bool isPerfect;
    private bool melt, startSideCreme;
    [SerializeField]
    private ScoreManager scoreManager;
    [SerializeField]
    private Parallax parallax;
    [SerializeField]
    private RocketSection firstSection;
    [SerializeField]
    public RocketSection preSectionPrefab;
    [Header("References")]
    public CakeView currentCakeView;
    public CakeView[] cakePrefabs;
    private GameObject PerfectCircle;
    [SerializeField]
    public RocketSection perfectSectionPrefab;
    [SerializeField]
    public GameObject perfectCirclePrefab;
    [SerializeField]
    private VfxManager vfxManager;
    [SerializeField]
    private Text gameOverText;
    [SerializeField]
    private Ascension ascensionManager;
    [SerializeField]
    private GameObject toppingMenu;
    [SerializeField]
    private GameObject resultsMenu;
    private float tile = .9f, radius = .2f;
    [SerializeField]
    private GameObject meltedCake;
    private int maxToppings = 3;
    private Vector3 normalSectionScale;

    [HideInInspector]
    public RocketSection currentPreSection;
    private RocketSection lastPreSection;

    Tweener scalingTween;
    Tweener perfectTween;
    private bool gameOver;
    private bool canVibrate;

    private int numToppings;

    [SerializeField]
    private float rotationSpeed = 45f;

    public Vector3 axis = Vector3.up;

    public Tweener rotationTween;

    public Transform center;

    public Vector3 desiredPosition;
    public float orbitRadius = 2;
    public float rSpeed = 0.5f;
    [SerializeField]
    private ParticleSystem rainbowRotator;
    private float pastBlocksScale = 1f;
    [SerializeField]
    private float lastScale = 1f;

    /// <summary>
    /// Repeats Start's scale and height reset without touching the rotator or the vibration check.
    /// </summary>
    public void RestartBuilding()
    {
        currentMaxScale = preSectionPrefab.transform.localScale.x;
        initialMaxScale = currentMaxScale;
        normalSectionScale = preSectionPrefab.transform.localScale;
        currentHeight = initialHeight;
        NextPreSection();
    }

    [SerializeField]
    private float rainbowVelocity = 10f;

    private float orbitDegreesPerSec = 200f;

    [SerializeField]
    private float rotatorYoffset = 5f;

    /// <summary>
    /// First throws InvalidOperationException when no prefab name matches. The fallback creates
    /// cakePrefabs[0] but leaves preSectionPrefab and rotationTween as they were.
    /// </summary>
    public void MakeOrReplaceCake(string newCakeName)
    {
        if (currentCakeView != null)
        {
            Destroy(currentCakeView.gameObject);
        }

        try
        {
            currentCakeView = Instantiate(cakePrefabs.First(x => x.gameObject.name.Equals(newCakeName)));
            preSectionPrefab = currentCakeView.preSectionPrefab;
            // Turns 45 degrees each second without end, because incremental loops keep adding to
            // the angle.
            rotationTween = currentCakeView.transform.DORotate(Vector3.up * rotationSpeed, 1, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        catch (InvalidOperationException)
        {
            Debug.LogError("No se encuentra el pastel con nombre: " + newCakeName + " - Instanciando default");
            currentCakeView = Instantiate(cakePrefabs[0]);
        }
        GameplayManager.get.currentCakeView = currentCakeView;
    }

    /// <summary>
    /// Runs before Start, so preSectionPrefab comes from the chosen cake.
    /// </summary>
    private void Awake()
    {
        string currentCake = DbManager.get.currentState.currentCake;
        MakeOrReplaceCake(currentCake);
    }

    private int currentBlockIndex;

    private void Start()
    {
        currentMaxScale = preSectionPrefab.transform.localScale.x;
        initialMaxScale = currentMaxScale;
        normalSectionScale = preSectionPrefab.transform.localScale;
        currentHeight = initialHeight;
        relativeDistance = rainbowRotator.transform.position - gameCenter;
        SetRotatorFX(0);
        NextPreSection();
        CheckDevice check = new CheckDevice();
        // Haptics are only allowed when CheckDevice reports a new device.
        if (check.isNewDevice())
        {
            canVibrate = true;
        }
    }

    public bool endGame = false;
    private Vector3 relativeDistance;
    private Vector3 gameCenter;

    /// <summary>
    /// Places the section at currentHeight and then moves the height up one step. With
    /// currentHeight 2 and step 0.5, the section sits at y 2 and the height becomes 2.5. The
    /// section is parented to the cake, so it turns with it. Its scale goes back and forth between
    /// initialSectionScale and normalSectionScale over about sectionScaleTime, give or take 0.1 s.
    /// </summary>
    private void NextPreSection()
    {
        Vector3 newPos = new Vector3(0, currentHeight, 0);

        currentPreSection = Instantiate(preSectionPrefab,
         newPos, preSectionPrefab.transform.rotation, currentCakeView.transform);

        currentHeight += sectionsHeight;

        currentPreSection.transform.localScale = initialSectionScale;

        scalingTween = currentPreSection.transform.DOScale(normalSectionScale,
        sectionScaleTime + UnityEngine.Random.Range(-0.1f, .1f)).SetLoops(-1, LoopType.Yoyo).SetEase(easeType);
    }

    public void PlaceSection(bool debug = false)
    {
        mainCam.UpdateHeight();
        currentBlockIndex++;

        // The tween is killed first so the scale read below is the frozen one.
        scalingTween.Kill();

        if (debug)
        {
            // The debug placement forces an exact fit at the current maximum width.
            currentPreSection.transform.localScale = new Vector3(currentMaxScale, currentPreSection.transform.localScale.y, currentMaxScale);
        }

        scoreManager.CheckAccuracy(currentMaxScale, currentPreSection.transform.localScale.x);
        // The placed width becomes the new cap, so the stack can only narrow.
        currentMaxScale = currentPreSection.transform.localScale.x;

        if (isPerfect)
        {
            // The coroutine grabs currentPreSection before its first yield, so the melt hits the
            // section just placed and not the next one.
            StartCoroutine(StartMelting());
        }

        if (currentBlockIndex > 8)
        {
            var sections = currentCakeView.GetComponentsInChildren<RocketSection>();
            var scaleOfThisPrefab = sections[sections.Length - 5].transform.localScale.x;
            // From the ninth placement on, the radius follows the width of the fifth section from
            // the end in child order. A width of 0.6 gives 2.85, and 0.1 gives 0.475, which is
            // clamped up to 1.
            orbitRadius = Mathf.Clamp(4.75f * scaleOfThisPrefab, 1f, 4.75f);
            //Calculates the orbit radius of the rainbow
        }


        // Score 27 gives level 2, which is alpha 0.4.
        SetRotatorFX((int)(scoreManager.currentScore / 10f));

        //El BUM del block que acaba de caer
        currentPreSection.transform.DOScaleY(-.08f, 0.2f).SetRelative().SetLoops(2, LoopType.Yoyo).SetEase(placingEase);
        currentPreSection.transform.DOLocalMoveY(-.025f, 0.2f).SetRelative().SetLoops(2, LoopType.Yoyo).SetEase(placingEase);

        MatnDecal materialAndDecal = currentCakeView.GetMaterialAndDecal(currentMaxScale, minimumSectionScale, initialMaxScale);
        currentPreSection.SetMaterial(isPerfect ? currentCakeView.neutralMat : materialAndDecal.material);
        // isPerfect counts once: it picks the neutral material for this placement and is cleared
        // here.
        isPerfect = false;
        if (materialAndDecal.decal != null)
        {
            currentPreSection.SetDecal(materialAndDecal.decal);
        }

        normalSectionScale.x = currentMaxScale;
        normalSectionScale.z = currentMaxScale;
        // Each placement speeds the pulse by scaleSpeedIncrement, kept between 0.2 and 2 s; 1
        // becomes 0.99 with the default.
        sectionScaleTime = Mathf.Clamp(sectionScaleTime - scaleSpeedIncrement, 0.2f, 2);

        // GameEnd sets gameOver before its first yield, so Update stops placing at once. No new
        // section is made, so currentPreSection stays the last placed one.
        if (currentPreSection.transform.localScale.x < minimumSectionScale)
        {
            Vector3 lastScaleCorrect = new Vector3(minimumSectionScale, currentPreSection.transform.localScale.y, minimumSectionScale);
            currentPreSection.transform.localScale = lastScaleCorrect;
            endGame = true;
            StartCoroutine(GameEnd());
            return;
        }
        NextPreSection();
    }

    public Transform orbiter;
    IEnumerator GameEnd()
    {
        // After the final placement currentHeight is already one step above the last section, so
        // this is that section's y.
        Vector3 newPosition = new Vector3(0, currentHeight - sectionsHeight, 0);
        rotationTween.Kill();
        SetRotatorFX(0);

        List<Star> stars = DbManager.get.stars;
        int minToLose = stars[0].star1Height;
        // Picks the one-star threshold for the player's rank in the same way Background picks its
        // marker heights.
        for (int i = 0; i < stars.Count - 1; i++)
        {
            if (DbManager.get.currentState.currentRank > stars[i].rank)
            {
                minToLose = stars[i + 1].star1Height;
            }
        }

        gameOver = true;

        // Reaching the one-star height counts as a win and leads to the topping game; any lower
        // score leads to the fall.
        if (scoreManager.currentScore >= minToLose)
        {
            GameplayManager.get.currentFinalTopping.gameObject.SetActive(true);
            var finalTopping = GameplayManager.get.currentFinalTopping.transform;
            // The topping starts 10 units above the top and drops onto it in 0.75 s, then does a
            // short squash. After its 1 s spin it is parented to the cake so it turns with it.
            finalTopping.position = new Vector3(0, currentHeight + 10, 0);
            finalTopping.DOMove(newPosition, .75f).SetEase(Ease.InSine).OnComplete(() =>
              {
                  finalTopping.DOScaleY(-.05f, 0.15f).SetRelative().SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutSine);
                  finalTopping.DOLocalMoveY(-.05f, 0.15f).SetRelative().SetLoops(2, LoopType.Yoyo).SetEase(placingEase);
              });
            finalTopping.DORotate(Vector3.up * 360, 1, RotateMode.FastBeyond360).OnComplete(() => finalTopping.SetParent(currentCakeView.transform));
            currentCakeView.StartToppingGame();
            scoreManager.pointsText.rectTransform.DOScale(.5f, 1);
            Vibrate(canVibrate, true);
            yield return new WaitForSeconds(.5f);
            GameplayManager.get.scoreManager.ParticleScoreLanding();
            yield return new WaitForSeconds(1);
            toppingMenu.gameObject.SetActive(true);
            CurrencyManager.get.SaveTempCurrency("HC");
        }
        else
        {
            int floors = Mathf.Clamp(GetComponentsInChildren<RocketSection>().Length, 0, 30);
            float newZoomSize = Camera.main.orthographicSize + floors * .15f;
            Vibrate(canVibrate, false);
            GameplayManager.get.scoreManager.ShakeText();
            yield return new WaitForSeconds(.5f);
            gameOverText.gameObject.SetActive(true);
            gameOverText.transform.DOScale(Vector3.zero, .5f).From();
            yield return new WaitForSeconds(.5f);
            StartCoroutine(CakeFall());
        }
        // The event is sent with Complete status for both outcomes, carrying the score.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", scoreManager.currentScore);
        yield return 0;
    }

    /// <summary>
    /// Starts a 1.5 s fade that loads scene 1 at its end. Meanwhile each floor from the top down to
    /// index 2 slides to the first child's height, 0.05 s apart. Floors 0 and 1 stay in place.
    /// Floors with a decal shrink twice as much.
    /// </summary>
    IEnumerator CakeFall()
    {
        CakeView cake = GameplayManager.get.currentCakeView;
        WaitForSeconds littleLapse = new WaitForSeconds(.05f);
        RocketSection[] floors = cake.GetComponentsInChildren<RocketSection>();

        GameplayManager.get.fadePanel.DOFade(1, 1.5f).SetEase(Ease.OutSine).OnComplete(() => SceneManager.LoadScene(1));

        for (int i = floors.Length - 1; i > 1; i--)
        {
            floors[i].transform.DOMoveY(cake.transform.GetChild(0).transform.position.y, 1.75f).SetEase(Ease.InSine);
            if (floors[i].GetComponentInChildren<Decal>())
            {
                floors[i].transform.DOScale(-(Vector3.one * .02f), 1.75f).SetRelative();
            }
            else
            {
                floors[i].transform.DOScale(-(Vector3.one * .01f), 1.75f).SetRelative();
            }
            yield return littleLapse;
        }

        yield return 0;
    }

    public void ShowResultsPanel()
    {
        toppingMenu.gameObject.SetActive(false);
        resultsMenu.gameObject.SetActive(true);
        MakeExposedCake();
    }

    /// <summary>
    /// Turns the finished run into a saved shop cake. A non-default topping is used up: it is
    /// marked unpurchased and the state goes back to the default.
    /// </summary>
    private void MakeExposedCake()
    {
        Cake currentCake = DbManager.get.GetCurrentCake();
        FinalTopping currentTopping = DbManager.get.GetCurrentTopping();
        if (!currentTopping.Equals(DbManager.get.finalToppings[0]))
        {
            currentTopping.purchased = false;
            DbManager.get.currentState.currentFinalTopping = DbManager.get.finalToppings[0].idName;
            currentTopping.Save();
        }
        int finalScore = GameplayManager.get.scoreManager.currentScore;
        // The popularity and caducity fields hold one value per level, split by semicolons. For
        // "5; 8; 12" at level 2, Trim and Parse give 8.
        int popularityPoints = int.Parse(currentCake.popularity.Split(';')[currentCake.currentLevel - 1].Trim());
        int toppingPts = int.Parse(currentTopping.popularity.Split(';')[currentTopping.currentLevel - 1].Trim());
        int caducityHours = int.Parse(currentCake.caducity.Split(';')[currentCake.currentLevel - 1].Trim());
        int totalPoints = popularityPoints + toppingPts;

        List<Star> stars = DbManager.get.stars;
        int[] starHeights = new int[3] { stars[0].star1Height, stars[0].star2Height, stars[0].star3Height };
        for (int i = 0; i < stars.Count - 1; i++)
        {
            if (DbManager.get.currentState.currentRank > stars[i].rank)
            {
                starHeights[0] = stars[i + 1].star1Height;
                starHeights[1] = stars[i + 1].star2Height;
                starHeights[2] = stars[i + 1].star3Height;
            }
        }

        int currentStars = 0;
        // Each threshold met adds a star, from 0 to 3.
        for (var i = 0; i < starHeights.Length; i++)
        {
            if (finalScore >= starHeights[i])
            {
                currentStars++;
            }
        }

        // For example, 13 points and score 30 give 39 per hour. With 4 hours of caducity that is
        // 156 in total, and the capacity is 78.
        float income = totalPoints * finalScore / 10f;
        float totalIncome = income * caducityHours;
        float capacity = income * 2f;

        ExposedCake exposedCake = new ExposedCake();
        exposedCake.incomePerHour = income;
        exposedCake.durability = caducityHours;
        exposedCake.stars = currentStars;

        GameplayManager.get.resultsPanel.gameObject.SetActive(true);
        GameplayManager.get.resultsPanel.SetupResults(totalPoints, finalScore, currentStars, totalIncome);

        bool spawn = false;
        Shelf shelf = DbManager.get.shelfs[0];
        int column = 0;

        // Shelves hold four cakes each. When they are all full, the cake with the lowest hourly
        // income is swapped out only if its income times durability is lower than the new cake's.
        // Otherwise the method returns after showing results and saves nothing.
        if (DbManager.get.exposedCakes.Count >= DbManager.get.shelfs.Length * 4)
        {
            var leastIncome = DbManager.get.exposedCakes[0];
            for (var i = 0; i < DbManager.get.exposedCakes.Count; i++)
            {
                if (DbManager.get.exposedCakes[i].incomePerHour < leastIncome.incomePerHour)
                {
                    leastIncome = DbManager.get.exposedCakes[i];
                }
            }

            if (leastIncome.incomePerHour * leastIncome.durability < exposedCake.incomePerHour * exposedCake.durability)
            {
                DbManager.get.exposedCakes.Remove(leastIncome);
                DbManager.get.sqlManager.Delete(leastIncome);
            }
            else
            {
                return;
            }

        }

        // Tries random shelves until one has fewer than four cakes, then tries random columns 0 to
        // 3 until it finds one not in use on that shelf.
        while (!spawn)
        {
            int shelfIndex = UnityEngine.Random.Range(0, DbManager.get.shelfs.Length);
            shelf = DbManager.get.shelfs[shelfIndex];
            var cakesOnShelf = DbManager.get.exposedCakes.FindAll(x => x.currentShelf == shelf.id);
            if (cakesOnShelf.Count < 4)
            {
                spawn = true;
                bool newSpot = false;

                while (!newSpot)
                {
                    column = UnityEngine.Random.Range(0, 4);
                    var cakeInColumn = cakesOnShelf.Find(x => x.currentColumn == column);

                    if (cakeInColumn == null)
                    {
                        newSpot = true;
                    }
                }
            }
        }

        exposedCake.currentColumn = column;
        exposedCake.currentShelf = shelf.id;
        exposedCake.caducityDate = DateTime.Now.AddHours(caducityHours);
        // Setting the last harvest an hour back makes one hour's income available at once.
        exposedCake.lastHarvest = DateTime.Now.AddHours(-1);
        exposedCake.maxCapacity = capacity;
        exposedCake.currentLevel = currentCake.currentLevel;
        exposedCake.idName = "ov_" + currentCake.idName;
        DbManager.get.exposedCakes.Add(exposedCake);
        DbManager.get.lastExposedCake = exposedCake;
        exposedCake.Save();
        currentTopping.currentLevel = 1;
        currentTopping.Save();
        DbManager.get.SaveStatisticsToPlayFab(0f);
    }

    /// <summary>
    /// Haptics need both the user setting and the device check from Start.
    /// </summary>
    private void Vibrate(bool isNewDevice, bool success)
    {
        if (DbManager.get.userSettings.allowVibration && isNewDevice)
        {
            if (success)
            {
                MMVibrationManager.Haptic(HapticTypes.Success);
            }
            else
            {
                MMVibrationManager.Haptic(HapticTypes.Failure);
            }
        }
    }

    private void Update()
    {

        // R reloads scene 1, and K places a section with the exact-fit debug path.
        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(1);
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            PlaceSection(true);
        }

        gameCenter = new Vector3(0, mainCam.transform.position.y - rotatorYoffset, 0);
        // The orbiter is turned around the center and then moved back onto a flat circle of
        // orbitRadius. A new radius set in PlaceSection therefore takes effect on the next frame.
        orbiter.RotateAround(gameCenter, this.transform.up, rainbowVelocity * Time.deltaTime);
        Vector3 orbitOffset = orbiter.position - gameCenter;
        orbitOffset.y = 0;

        orbiter.position = gameCenter + orbitOffset.normalized * orbitRadius;

        // The orbit keeps running, but input is ignored once the game is over or when no section
        // exists.
        if (currentPreSection == null || gameOver)
            return;

        if (TouchAvoidInterface())
        {
            // The first tap hides the menus and places a section in the same frame.
            if (GameplayManager.get.mainPanel.gameObject.activeInHierarchy)
            {
                GameplayManager.get.mainPanel.gameObject.SetActive(false);
                CurrencyManager.get.HideCurrency(true);
                GameplayManager.get.rankPanel.animator.SetBool("ReadyToHide", true);
                GameplayManager.get.settingsPanel.Hide();
            }
            PlaceSection(false);
        }
    }

    [SerializeField]
    private Ease placingEase;

    /// <summary>
    /// Unmatched levels, including 5 and anything above 6, keep white's full alpha. Level 0 also
    /// gets full alpha, but the system is stopped.
    /// </summary>
    public void SetRotatorFX(int level)
    {
        ParticleSystem.MainModule rainbowMain = rainbowRotator.main;
        Color newCol = Color.white;
        if (level <= 0)
        {
            rainbowRotator.Stop();
        }
        else
        {
            rainbowRotator.Play();
        }

        // The alpha climbs with the level up to 0.8 at level 4, and levels above stay at full
        // alpha; level 0 stops the system.
        switch (level)
        {
            case 1:
                newCol.a = .2f;
                break;
            case 2:
                newCol.a = .4f;
                break;
            case 3:
                newCol.a = .6f;
                break;
            case 4:
                newCol.a = .8f;
                break;
            case 6:
                newCol.a = 1;
                break;
            default:
                break;
        }
        rainbowMain.startColor = newCol;
    }

    /// <summary>
    /// Returns true only on the first frame of the first touch, and only when that touch is not
    /// over a UI element. Mouse clicks never count.
    /// </summary>
    private bool TouchAvoidInterface()
    {
        if (Input.touches.Length > 0 && Input.GetTouch(0).phase.Equals(TouchPhase.Began))
        {
            return !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }
        return false;
    }

    /// <summary>
    /// Grows the y texture scale of the section's second material from 0.9 at 0.05 per second until
    /// it passes 1.03, about 2.6 seconds. It needs at least two materials on the renderer.
    /// </summary>
    IEnumerator StartMelting()
    {
        bool start = true;
        float t = 0.9f;
        var r = currentPreSection.GetComponent<Renderer>();

        while (start)
        {
            t += .05f * Time.deltaTime;
            if (t < 1.03f)
            {
                r.materials[1].mainTextureScale = new Vector2(1, t);
                yield return 0;
            }
            else
            {
                start = false;
                t = .9f;
                yield return 0;
            }
        }
    }
}
