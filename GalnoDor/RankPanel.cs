/*
 * Shows the player's rank, its experience and a bar whose width maps that experience onto
 * totalBarWidht. AddExperience always adds to the total experience. It then either grows the bar
 * and the rank's experience, or, on reaching the threshold, raises the rank by one and carries the
 * excess over. In that case it fills the bar, then after that tween resets it and refills it with
 * the excess. The state is saved before the animations finish.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalnoDor;

public class RankPanel : MonoBehaviour {

    [SerializeField]
    private float totalBarWidht;

    [SerializeField]
    private Image barFilling;

    private Rank currentRank;

    [SerializeField]
    private Text currentExpText;
    [SerializeField]
    private Text totalExpText;
    [SerializeField]
    Text rankTittle;

    public Animator animator;

    [SerializeField]
    float fillingSpeed = 2f;

	// Use this for initialization
	void Start ()
    {   
        currentRank = DbManager.get.GetCurrentRank();
        rankTittle.text = DbManager.get.GetCurrentRank().id.ToString();
        currentExpText.text = DbManager.get.currentState.currentRankExp.ToString(); 
        totalExpText.text= currentRank.nextRankExp.ToString();

        // Example: 30 of 120 experience on a 400-wide bar gives a width of 100, clamped to 0..400.
        float calculatedSize = BlissUtils.Remap(DbManager.get.currentState.currentRankExp, 0, currentRank.nextRankExp, 0, totalBarWidht);
        var progressSize = barFilling.rectTransform.sizeDelta;
        progressSize.x = Mathf.Clamp(calculatedSize, 0,totalBarWidht);
        barFilling.rectTransform.sizeDelta = progressSize;
    }
	
	void Update () 
    {   
        // Pressing T adds 40 experience.
        if(Input.GetKeyDown(KeyCode.T))
        {
            AddExperience(40f);
        }
	}

    public void AddExperience(float newExp)
    {
        bool newLevelReached = false;
        currentRank = DbManager.get.GetCurrentRank();

        float currentExp = DbManager.get.currentState.currentRankExp;
        float residualExp = 0f;

        // Example: 100 held plus 40 new against a threshold of 120 levels up with 20 left over.
        // Only one rank is gained per call.
        if(currentExp+newExp >= currentRank.nextRankExp)
        {   
            newLevelReached = true;
            residualExp = currentExp+newExp-currentRank.nextRankExp;

        }

        float calculatedSize = BlissUtils.Remap(currentExp+newExp, 0, currentRank.nextRankExp, 0, totalBarWidht);
        var newSize = barFilling.rectTransform.sizeDelta;
        newSize.x = Mathf.Clamp(calculatedSize, 0,totalBarWidht);
         
        DbManager.get.currentState.totalExp += newExp;

        if(!newLevelReached)
        {    
            // SetSpeedBased makes fillingSpeed a rate in units per second rather than a duration.
            barFilling.rectTransform.DOSizeDelta(newSize,fillingSpeed).SetSpeedBased().SetEase(Ease.Linear);
            currentExpText.text =(currentExp+newExp).ToString(); 
            totalExpText.text= currentRank.nextRankExp.ToString(); 

            DbManager.get.currentState.currentRankExp += newExp;
            DbManager.get.currentState.Save();
        }

        else
        {    
            // Until the tween completes, the texts show the summed experience against the new
            // rank's threshold.
            DbManager.get.currentState.currentRank++;
            DbManager.get.currentState.currentRankExp = residualExp;
            DbManager.get.currentState.Save();
            currentRank = DbManager.get.GetCurrentRank();
            currentExpText.text =(currentExp+newExp).ToString(); 
            totalExpText.text= currentRank.nextRankExp.ToString();


            barFilling.rectTransform.DOSizeDelta(newSize,fillingSpeed).SetSpeedBased().SetEase(Ease.Linear)
                .OnComplete( ()=> {
                    // newSize is captured by the lambda, so the bar snaps to zero and then refills
                    // to the residual's width for the new rank.
                    newSize.x = 0;
                    barFilling.rectTransform.sizeDelta = newSize;
                    currentExpText.text =residualExp.ToString(); 
                    totalExpText.text= currentRank.nextRankExp.ToString(); 
                    rankTittle.text = DbManager.get.GetCurrentRank().id.ToString();

                    if(residualExp > 0)
                    {
                        newSize.x = BlissUtils.Remap(residualExp, 0, currentRank.nextRankExp, 0, totalBarWidht);
                        barFilling.rectTransform.DOSizeDelta(newSize,fillingSpeed).SetSpeedBased().SetEase(Ease.Linear);
                    }
                });
        }
    }
}
