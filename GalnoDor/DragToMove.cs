/*
 * Animates a tutorial hand that swings side to side along a line while startMoving is set, and
 * fades both images out starting one second after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DragToMove : MonoBehaviour {

    [SerializeField]
    private GameObject hand;
    [SerializeField]
    private GameObject line;

    public bool startMoving;

    float initialXPos;

    float margin = 60;
    void Start()
    {
        initialXPos = hand.transform.localPosition.x;
        StartCoroutine(FadeOut());
    }
    // Update is called once per frame
    void Update () 
    {
        if (startMoving)
        {
            // The offset is sin(time) times half the line width less the margin, so a 400-wide
            // line gives a swing of 140 each way around the starting x.
            hand.transform.localPosition = new Vector3 ( (initialXPos + Mathf.Sin(Time.time) * ( (line.GetComponent<RectTransform>().sizeDelta.x / 2) - margin) ), hand.transform.localPosition.y ,hand.transform.localPosition.z);
        }
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(1);
        line.transform.GetComponent<Image>().DOFade( 0, 1.5f );
        hand.transform.GetComponent<Image>().DOFade( 0 , 1.5f);
    }
}
