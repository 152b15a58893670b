using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class FeedbackMessage : MonoBehaviour {

    public Text messageText;
    public Image container;

    public ParticleSystem stars;
    [SerializeField]
    private AnimationCurve curve;
    private void OnEnable()
    {
        // Scales in from zero with the curve, then shrinks away; the message object is destroyed
        // when the shrink ends.
        container.transform.DOScale(Vector3.zero, .75f).From().OnComplete(() =>
        {
            container.transform.DOScale(0, 1.75f).SetDelay(.25f).OnComplete(() => Destroy(this.gameObject));
        }).SetEase(curve);
        
    }
}
