/*
 * Labels one shelf with its price cap, "< N$", and exposes its RectTransform, cached in Awake, for
 * cake placement.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShelfView : MonoBehaviour
{   
    Shelf dbShelf;

    [SerializeField]
    Text heightText;

    [HideInInspector]
    public RectTransform rectTrans;

    void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
    }

    public void Setup(Shelf shelf)
    {   

        dbShelf = shelf;
        heightText.text =  "< "+dbShelf.maxPrice.ToString()+"$";
        
    }
}
