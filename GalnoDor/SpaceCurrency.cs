using UnityEngine;
using DG.Tweening;

/// <summary>
/// A coin that Ascension spreads over the background.
/// </summary>
public class SpaceCurrency : MonoBehaviour
{
    public void FadeOut()
    {
        GetComponent<SpriteRenderer>().DOFade(0, .5f).OnComplete(() => Destroy(gameObject));
    }
}
