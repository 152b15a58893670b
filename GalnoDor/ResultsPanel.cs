/*
 * Shows the end-of-round results: SetupResults fills in the score texts and the cake icon, then
 * scales the panel in. When that scale-in finishes, StarsAnimation grants experience and reveals
 * the earned stars one at a time. SwapToShowview passes the switch to the orbit scene on to
 * GameplayManager.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResultsPanel : MonoBehaviour
{
    [SerializeField] private Text popularityValue, floorsValue, finalPrice;
    [SerializeField] private GameObject[] stars;
    private AsyncOperation loading;
    [SerializeField] public int[] getStartAt;

    [SerializeField] private Image cakeIcon;

    public void SetupResults(int popularity, int floors, int nStars, float totalPrice)
    {
        // The icon is the first rocket icon whose name equals the current cake's iconName, and
        // LINQ's First throws if none matches.
        cakeIcon.sprite = GameplayManager.get.cakePanel.rocketIcons.First(x => x.name.Equals(GalnoDor.DbManager.get.GetCurrentCake().iconName));

        // From() grows the panel from zero to its set scale over 0.3 s, and the stars start only
        // after that.
        transform.DOScale(Vector3.zero, .3f).From().OnComplete(()=> StartCoroutine(StarsAnimation(nStars)));

        popularityValue.text = popularity.ToString();
        floorsValue.text = floors.ToString();
        // The cast drops the fraction, so 12.9 shows as "12".
        finalPrice.text = ((int)totalPrice).ToString();
    }

    public void SwapToShowview()
    {
        GameplayManager.get.SwapToOrbitScene();
    }

    IEnumerator StarsAnimation(int nStars)
    {
        // Clamping to 0..3 limits both experience and reveals, so 5 gives 3 stars and 30
        // experience.
        nStars = Mathf.Clamp(nStars, 0, 3);
        GameplayManager.get.rankPanel.AddExperience(nStars * 10f);
        for (int i = 0; i < nStars; i++)
        {
            stars[i].SetActive(true);
            stars[i].transform.DOScale(Vector3.zero, .2f).From().SetEase(Ease.OutBack);
            yield return new WaitForSeconds(.15f);
        }
    }
}
