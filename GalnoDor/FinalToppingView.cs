/*
 * Holds a final topping's database record, a level number and sprites per level.
 */
using UnityEngine;
public class FinalToppingView : MonoBehaviour
{
    [HideInInspector]
    public FinalTopping dbTopping;
    
    public int curSatLevel;
    
	[Header("Settings")]
	public Sprite[] imagesByLevel;
    private int finalScore;

    public void Setup (FinalTopping topping)
    {
    }
}
