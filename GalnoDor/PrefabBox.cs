/*
 * Holds prefab arrays on an object that survives scene loads.
 */
using UnityEngine;

public class PrefabBox : MonoBehaviour 
{   
    public FinalToppingView[] satellitePrefabs;
    public CakeView[] rocketPrefabs;

    void Awake()
    {   
        DontDestroyOnLoad (gameObject);
    }

    
}
