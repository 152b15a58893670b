/*
 * Scatters space currency prefabs up the parallax background and later fades them out.
 * AddSpaceObjects reads spacing from game settings, stacks coins upward with random gaps and
 * columns, and stores them in a list that RemoveSpaceObjects walks. Start must create that list
 * before either call.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GalnoDor;

public class Ascension : MonoBehaviour
{
    float maxHeight; //temple parallax max height
    Vector3 newPosition;
    [SerializeField] float minHeightToSpawn = 20f; // Make sure the currency doesn’t spawn too close to the initial Cap at the beginning
    [SerializeField] SpaceCurrency spaceObjectPrefab;
    [SerializeField] float maxScreen = 15f;
    [SerializeField] GameObject parallaxBackground;
    [SerializeField] int columns = 4;
    [SerializeField] int marginColumns = 3;
    [SerializeField] int BlocksDistance = 40;
    [SerializeField] int newBlockDist;
    float finalRot;
    GameSettings spaceCurrencyTab;
    List<SpaceCurrency> coins;
    void Start()
    {
        coins = new List<SpaceCurrency>();
    }
    public void AddSpaceObjects()
    {
        maxHeight = GameplayManager.get.parallax.maxheight;

        spaceCurrencyTab = DbManager.get.gameSettings.Find(x => x.idName.Equals("MiniGameCurrencyDistance"));
        float height = spaceCurrencyTab.value;

        spaceCurrencyTab = DbManager.get.gameSettings.Find(x => x.idName.Equals("MiniGameCurrencyMargin"));
        float offset = spaceCurrencyTab.value;

        // Ten coins are added beyond the height estimate; for example, maxHeight 1000 with
        // distance 50 gives 20 + 10 = 30 coins.
        int max = Mathf.RoundToInt(maxHeight / height) + 10;

        // The stack starts above the minimum height, and the first coin adds one more random
        // increase on top.
        newPosition = new Vector3(0,height + minHeightToSpawn,0);
        float lastXpos = 0;
        for (int i = 0; i < max; i++)
        {
            float increase = Random.Range(height - offset, height + offset);
            // The integer overload gives 0 to 9, so about half the coins get the extra
            // BlocksDistance gap and a fresh column.
            float bonus = Random.Range(0, 10);
            if (bonus < 5) { newBlockDist = BlocksDistance; } else { newBlockDist = 0; }
            float xPos;
            if (lastXpos == 0 || bonus < 5)
            {
                xPos = Random.Range(1, columns + 1);
                // With the defaults (maxScreen 15, 4 columns, margin 3) each column is 12 wide, so
                // columns 1 to 4 land at x = -18, -6, 6 and 18.
                xPos = ((maxScreen*4) / columns - marginColumns) * xPos - (maxScreen*2);
                lastXpos = xPos;
            }
            else
            {
                xPos = lastXpos;
            }

            newPosition = new Vector3(xPos, newPosition.y + increase+ newBlockDist, 0);
            // Coins are parented to the background so they move with the parallax.
            coins.Add(Instantiate(spaceObjectPrefab, newPosition, Quaternion.identity, parallaxBackground.transform));
        }
        parallaxBackground.transform.DORotate(new Vector3(56, 0, 0), 0.1f);
    }

    public void RemoveSpaceObjects()
    {
        foreach (SpaceCurrency coin in coins)
        {
            coin.FadeOut();
        }
    }
}
