/*
 * Builds the showcase at start. It binds each ShelfView to the shelf record at the same index and
 * computes column x positions. It then spawns one view per exposed cake from the prefab whose
 * GameObject name equals the cake's idName, on shelf currentShelf-1 at its column.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class ShowcaseManager : MonoBehaviour
{   
    public ShelfView[] shelfViews;
    public List<ExposedCake> satellites;
    [SerializeField]
    private float satSpacing = 70f;
    [SerializeField]
    private int cakesPerShelf = 4;
    [SerializeField]
    private ExposedCakeView[] exposedCakePrefabs;
    [SerializeField]
    private ParticleSystem failureFxPrefab;

    private float[] cakeXPositions;

    void Start()
    {   
        Shelf[] shelfs = GalnoDor.DbManager.get.shelfs;
        for(int i = 0; i < shelfViews.Length; i++) shelfViews[i].Setup(shelfs[i]);
        SetPlaceHoldersPositions();
        ExposedCakeView exposedCakeView = null;

        for(int cakeIndex = 0; cakeIndex < GalnoDor.DbManager.get.exposedCakes.Count; cakeIndex++)
        {   

            // First throws if no prefab name matches; currentShelf is 1-based.
            exposedCakeView = Instantiate(exposedCakePrefabs.First(x => x.gameObject.name.Equals(GalnoDor.DbManager.get.exposedCakes[cakeIndex].idName)), 
                shelfViews[GalnoDor.DbManager.get.exposedCakes[cakeIndex].currentShelf-1].transform);

            exposedCakeView.Setup(GalnoDor.DbManager.get.exposedCakes[cakeIndex], failureFxPrefab);
            exposedCakeView.GetComponent<RectTransform>().anchoredPosition = new Vector2(cakeXPositions[GalnoDor.DbManager.get.exposedCakes[cakeIndex].currentColumn], 0);     
        }
        
    }

    void SetPlaceHoldersPositions()
    {   
        // Half a slot is width/(cakesPerShelf*2), and odd multiples give slot centres from right
        // to left: a width of 800 gives 700, 500, 300, 100. The four fixed writes need
        // cakesPerShelf to be 4.
        cakeXPositions = new float[cakesPerShelf];
        
        float containerSize = shelfViews[0].rectTrans.rect.width;
        cakeXPositions[0] =  containerSize/(cakesPerShelf*2)*7;
        cakeXPositions[1] =  containerSize/(cakesPerShelf*2)*5;
        cakeXPositions[2] =  containerSize/(cakesPerShelf*2)*3;
        cakeXPositions[3] =  containerSize/(cakesPerShelf*2)*1;
    }
}
