/*
 * Fills the background with decoration and star markers as the tower grows. Start reads the
 * building's section height and the star heights for the player's rank, and places three star
 * markers. Update then adds a random decoration piece each time the building climbs four sections
 * past the height of the last spawn. Start needs GameplayManager's buildingManager and DbManager's
 * stars to be ready.
 */
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using GameAnalyticsSDK;
using GalnoDor;

public class Background : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> decoration;
    private float initialHeight;
    private float oldHeight;

    [SerializeField]
    private GameObject starPrefab;

    private float decorationDistance;
    private float lastDecorationPos;
    private float sectionHeight;

    private float initialDecorationPos = 15f;

    private void Start()
    {
        initialHeight = GameplayManager.get.buildingManager.initialHeight;
        sectionHeight = GameplayManager.get.buildingManager.sectionsHeight;
        lastDecorationPos = initialDecorationPos;
        // Decorations are stacked at a fixed spacing of three times the initial height, whatever
        // the current height is.
        decorationDistance = initialHeight * 3f;
        oldHeight = initialDecorationPos / 2f;
        //Traemos lo stars y las alturas del sigiente rank o del actual
        List<Star> stars = DbManager.get.stars;
        int[] heights = new int[3] { stars[0].star1Height, stars[0].star2Height, stars[0].star3Height };
        // Each star entry whose rank is below the current rank moves the thresholds to the next
        // entry, and the last such match wins.
        for (int i = 0; i < stars.Count - 1; i++)
        {
            if (DbManager.get.currentState.currentRank > stars[i].rank)
            {
                heights[0] = stars[i + 1].star1Height;
                heights[1] = stars[i + 1].star2Height;
                heights[2] = stars[i + 1].star3Height;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            //Instanciamos y posicionamos en la altura de cada estrella
            var starMarker = Instantiate(starPrefab, transform);
            // The marker goes in world space at three sections up plus the star height in
            // sections; with sectionsHeight 0.5 and height 10 that gives y = 1.5 + 5 = 6.5.
            starMarker.transform.position = new Vector3(0f, GameplayManager.get.buildingManager.sectionsHeight * 3 + heights[i] * GameplayManager.get.buildingManager.sectionsHeight, 0);
        }
    }

    private void Update()
    {
        // oldHeight starts at 7.5, so the first spawn waits until currentHeight passes 4 sections
        // plus 7.5.
        if (GameplayManager.get.buildingManager.currentHeight > (sectionHeight * 4) + oldHeight)
        {
            oldHeight = GameplayManager.get.buildingManager.currentHeight;
            var theDecoration = Instantiate(decoration[UnityEngine.Random.Range(0, decoration.Count)], transform);
            // The integer overload of Random.Range gives x from -3 to 2, and the y comes from the
            // spacing counter, not from the tower.
            theDecoration.transform.localPosition = new Vector3(UnityEngine.Random.Range(-3, 3), lastDecorationPos, 0);
            lastDecorationPos += decorationDistance;
        }
    }
}
