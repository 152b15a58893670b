/*
 * Shows one exposed cake record on a shelf and turns its elapsed time into a collectable bounty.
 * Setup fills the price tag, stars and expiry tint, then starts a web request. Only if that
 * request succeeds does CheckBounty begin a once-a-minute loop that recomputes the bounty and
 * flags readiness and expiry. Update starts the shadow pulse once that loop reveals the shadow.
 * GetBounty pays out and stamps the harvest time, and for an expired cake it deletes the record
 * and the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using DG.Tweening;


public class ExposedCakeView : MonoBehaviour
{
    /// <summary>
    /// The record shown; GetBounty writes its lastHarvest back and saves it.
    /// </summary>
    private ExposedCake dbCake;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Image imageShadow;
    [SerializeField]
    private RectTransform imageContainer;
    [SerializeField]
    private RectTransform selfRect;
    [SerializeField]
    private GameObject[] stars;
    [SerializeField]
    private GameObject bountyPanel;
    [SerializeField]
    private Image priceTag;
    [SerializeField]
    private Text bountyText;
    [SerializeField]
    private Text priceTagText;
    [SerializeField]
    private Color caducedColor;
    [Header("Settings")]
    public Sprite[] imagesByLevel;
    [Header("Settings")]
    public Sprite[] edgesByLevel;
    private int bounty = 0;
    /// <summary>
    /// Latch so Update starts the looping shadow pulse only on the first frame the shadow is
    /// active.
    /// </summary>
    private bool ShadowAnim = true;
    private Vector2 orbitalHeightCorrection;
    private Vector2 heightDifference;
    /// <summary>
    /// Set by CheckBounty and cleared by GetBounty; taps are ignored while it is false.
    /// </summary>
    bool readyToGetBounty = false;
    WaitForSeconds waitMinute;
    /// <summary>
    /// Set by CheckBounty once the expiry date passes; the next collection then destroys the view.
    /// </summary>
    private bool aboutToBeDestroyed;
    private float timeOffset;

    [SerializeField]
    private ParticleSystem flyies;

    [SerializeField]
    private ParticleSystem destructionParticles;


    void Start()
    {   
        timeOffset = UnityEngine.Random.Range(0f,15f);
    }

    public void Setup(ExposedCake cake, ParticleSystem failureFx)
    {   
        // The most recently exposed cake pops in from zero scale after a 0.75 s delay, and the
        // marker is cleared so only this one view animates.
        if(GalnoDor.DbManager.get.lastExposedCake != null)
        {
            if(GalnoDor.DbManager.get.lastExposedCake == cake)
            {
                transform.localScale = Vector3.zero;
                transform.DOScale(Vector3.one,.5f).SetDelay(.75f);
                GalnoDor.DbManager.get.lastExposedCake = null;
            }
        }

        waitMinute = new WaitForSeconds (60);
        dbCake = cake;

        // Price is income per hour times durability, truncated: 12.5 and 8 give "100$".
        priceTagText.text = ((int)(cake.incomePerHour * cake.durability)).ToString()+"$";
        imageContainer.anchoredPosition = heightDifference;
        imageContainer.transform.localScale = Vector3.one*UnityEngine.Random.Range(.9f, 1f);
        // The shadow stays hidden until CheckBounty finds a collectable bounty.
        imageShadow.gameObject.SetActive(false);
        

        // dbCake.stars must not exceed the length of the stars array.
        for(int i = 0; i < dbCake.stars; i++)
        {
            stars[i].SetActive(true);
        }

        // Offline views never start the bounty loop, so they never become collectable.
        StartCoroutine(InternetCheck());

        if(DateTime.Now > dbCake.caducityDate)
        {
            ParticleSystem caducedFX = Instantiate(failureFx, this.transform.position, transform.localRotation, this.transform);
            image.color = caducedColor;
            caducedFX.transform.localPosition = new Vector3(0f,0f, -350);
            caducedFX.Play();

        }   
        
    }

    /// <summary>
    /// The request is disposed when the coroutine ends; any error leaves CheckBounty unstarted.
    /// </summary>
    IEnumerator InternetCheck()
    {
        using UnityWebRequest request = UnityWebRequest.Get("http://google.com" );

        yield return request.Send();
 
        if( request.error == null  )
        {
            StartCoroutine(CheckBounty());
        }
    }
   

    void Update()
    {
        if(imageShadow.gameObject.activeInHierarchy && ShadowAnim == true)
        {   
            StartCoroutine(AnimateShadow());
            ShadowAnim = false;
        }

    }

    IEnumerator AnimateShadow()
    {
        // A random start delay of up to 0.5 s keeps neighbouring cakes from pulsing in step.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, .5f));
        // Each 1.5 s pulse grows the shadow by 0.3 while fading it out, and the pulse restarts
        // without end.
        imageShadow.transform.DOScale(.3f,1.5f).SetRelative().SetLoops(-1, LoopType.Restart);
        imageShadow.DOFade(0f, 1.5f).SetLoops(-1, LoopType.Restart);
        

    }

    public void GetBounty()
    {   
        if(!readyToGetBounty)
        {
            return;
        }

        CurrencyManager.get.AddCurrency("SC", bounty);

        bountyPanel.SetActive(false);

        OverviewManager.get.audioManager.CollectButton();

        // A floating "+N" rises 20 units and fades out after 0.25 s.
        bountyText.text = "+"+bounty.ToString();
        bountyText.gameObject.SetActive(true);

        bountyText.DOFade(0f, 1).SetDelay(.25f);
        bountyText.transform.DOLocalMoveY(20,1).SetRelative();

        // Resetting the harvest time makes the next tick's bounty start again from zero.
        dbCake.lastHarvest = DateTime.Now;
        dbCake.Save();

        if(imageShadow.gameObject.activeInHierarchy)
        {
            imageShadow.transform.DOScale(.4f, .75f).SetRelative();
        }
        
        imageShadow.DOFade(0f, .75f).OnComplete(()=> imageShadow.gameObject.SetActive(false));

        // Further taps do nothing until a later tick finds bounty again.
        readyToGetBounty = false;

        if(aboutToBeDestroyed)
        {
            StartCoroutine(AutoDestruction());
        }
    }


    private IEnumerator AutoDestruction()
    {   
        // The floating text is moved to the parent so it survives the Destroy below.
        bountyText.transform.parent = this.transform.parent;

        // The record leaves both the in-memory list and the SQL store before the 0.5 s fade-out.
        GalnoDor.DbManager.get.exposedCakes.Remove(dbCake);
        GalnoDor.DbManager.get.sqlManager.Delete(dbCake);

        image.transform.DOScale(Vector3.zero, .5f);
        image.DOFade(0f, .5f);
        imageShadow.DOFade(0f, .5f);
        priceTag.DOFade(0f, .5f);

        yield return new WaitForSeconds(.5f);

        Destroy(this.gameObject); 
    }
    
    IEnumerator CheckBounty()
    {   
        TimeSpan elapsedTime;

        while(true)
        {
            elapsedTime = DateTime.Now - dbCake.lastHarvest;
            
            // Hours times hourly income, clamped to 0..maxCapacity and truncated: 2.5 h at 10/h
            // gives 25, which is capped to 20 if that is the capacity. 30 min at 1/h gives 0,
            // which is not collectable.
            bounty = (int)Mathf.Clamp((float)elapsedTime.TotalHours*dbCake.incomePerHour, 0, dbCake.maxCapacity);
            if((float)elapsedTime.TotalMinutes > OverviewManager.get.minMinutesToHarvest && bounty > 0)
            {
                readyToGetBounty = true;
                imageShadow.gameObject.SetActive(true);
                // The bounty panel appears only when storage is full.
                if(bounty == dbCake.maxCapacity)
                {
                    bountyPanel.SetActive(true);
                }
            }

            if(DateTime.Now > dbCake.caducityDate)
            {   
                aboutToBeDestroyed = true;
                image.color = caducedColor;
            }

            // The loop repeats every 60 s until the GameObject is destroyed, which stops its
            // coroutines.
            yield return waitMinute;
        }
    }
    
}
