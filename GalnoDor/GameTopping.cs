/*
 * A timed topping mini-game. On start it picks a random topping particle effect, shows its icon
 * and the timer bar, and spins the current cake one full turn over the game's duration. Each frame
 * until the game ends, the bar drains, and each new touch spawns the chosen effect on the cake and
 * picks the next topping. When time runs out, a coroutine stops the loop and shows the results
 * panel a second later.
 */
using GalnoDor;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameTopping : MonoBehaviour
{
    private int numToppings;
    private int maxToppings = 3;

    [SerializeField] private Slider slider;

    [SerializeField] private List<ParticleSystem> toppings = new List <ParticleSystem>();
    [SerializeField] private List<Sprite> toppingIcons = new List<Sprite>();
    [SerializeField] private Image icon;
    [SerializeField] private GameObject numFloors;

    private ParticleSystem toppingSpawner;
    private ParticleSystem toppingSelected;

    private int numTopping;

    private float currentTime;

    [SerializeField] private float miniGameDuration = 5f;
    [SerializeField] private GameObject timeBar;

    [SerializeField] private Image timeBarfilling;

    bool isEndGame;

    [SerializeField] GameObject tapHand;

    void Start()
    {
        toppingSelected = toppings[0];
        // The integer Random.Range excludes its upper bound, so the index is 0 to Count-1.
        // toppingIcons must match toppings in order and be at least as long.
        numTopping = Random.Range(0, toppings.Count);
        toppingSelected = toppings[numTopping];
        icon.sprite = toppingIcons[numTopping];
        numFloors.SetActive(false);
        timeBar.SetActive(true);

        // The tap hint appears only in the first five sessions (session numbers 0 to 4).
        if (DbManager.get.userSettings.sessionNumber < 5)
            tapHand.SetActive(true);

        // Cake Rotation
        currentCake = GameplayManager.get.currentCakeView.transform;

        // SetRelative adds 360 degrees to the current rotation, so the cake ends where it began,
        // just as the timer runs out.
        currentCake.DORotate(Vector3.up * 360f, miniGameDuration, RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetRelative();
    }

    Transform currentCake;
    void Update()
    {
        if (isEndGame)
            return;

        currentTime += Time.deltaTime;
        // The remap arguments run the bar from full at zero elapsed time to empty at
        // miniGameDuration.
        timeBarfilling.fillAmount = BlissUtils.Remap(currentTime, 0, miniGameDuration, 1, 0);

        foreach (Touch touch in Input.touches)
        {
            if (!touch.phase.Equals(TouchPhase.Began))
                continue;

            Vector3 clickPosition = Camera.main.ScreenToWorldPoint(touch.position);

            // Parenting to the cake makes the spawned topping turn with it.
            toppingSpawner = Instantiate(toppingSelected, currentCake);
            toppingSpawner.transform.position = new Vector3(clickPosition.x, clickPosition.y, -5);
            // Aims the emitter at a point on the vertical axis 10 units lower, so it sprays down
            // and inward.
            toppingSpawner.transform.LookAt(new Vector3(0, toppingSpawner.transform.position.y - 10f, 0));
            toppingSpawner.Play();

            // The next topping is drawn after every tap, so the icon previews what the next touch
            // will spawn.
            numTopping = Random.Range(0, toppings.Count);
            toppingSelected = toppings[numTopping];
            icon.sprite = toppingIcons[numTopping];
        }

        if(currentTime >= miniGameDuration)
        {
            StartCoroutine(ShowFinal());
        }
    }

    IEnumerator ShowFinal()
    {
        // Set before the first yield, so later Update calls return early and the coroutine starts
        // only once.
        isEndGame = true;
        GameplayManager.get.rankPanel.animator.SetBool("ReadyToHide", false);
        yield return new WaitForSeconds(1);
        GameplayManager.get.buildingManager.ShowResultsPanel();
    }

    bool TouchAvoidInterface()
    {
        // True when any of the first three touches began this frame.
        return (Input.touches.Length > 0 && Input.GetTouch(0).phase.Equals(TouchPhase.Began)) || (Input.touches.Length > 1 && Input.GetTouch(1).phase.Equals(TouchPhase.Began)) || (Input.touches.Length > 2 && Input.GetTouch(2).phase.Equals(TouchPhase.Began));
    }
}
