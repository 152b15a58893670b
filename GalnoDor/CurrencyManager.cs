/*
 * Keeps the UI counters for the two currencies, SC and HC, in step with balances stored in the
 * database's currency records. Spending and adding go through SetCurrency, which saves the record
 * and tweens the label. AddTempCurrency adds pending amounts so the label counts up before the
 * stored balance changes, and SaveTempCurrency later commits them. Any code other than "SC" is
 * treated as HC by the pending and label logic.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CurrencyManager : MonoBehaviour
{
    [SerializeField]
    private Text scText;
    [SerializeField]
    public Text hcText;
    [SerializeField]
    public RectTransform currenciesPanel;
    [SerializeField]
    private Animator currenciesAnimator;
    
    private int tempSC;
    private int tempHC;

    public Image hcIcon;

    private static CurrencyManager _singleton;
    /// <summary>
    /// The instance is found with FindObjectOfType on first use and then cached.
    /// </summary>
    public static CurrencyManager get
    {
        get
        {
            if (!_singleton) _singleton = FindObjectOfType<CurrencyManager>();
            return _singleton;
        }
    }

    void Start()
    {
        scText.text = GetCurrency("SC").ToString();
        hcText.text = GetCurrency("HC").ToString();
    }

    /// <summary>
    /// The label counts up over half a second, from the number it shows now to the stored balance
    /// plus the pending amount. The label text must therefore hold an integer.
    /// </summary>
    void UpdateText(string code)
    {
        if(code.Equals("SC"))
        {
            int to = GetCurrency(code) + tempSC;
            int from = int.Parse(scText.text);
            DOTween.To(() => from, x => from = x, to, 0.5f).OnUpdate(()=>
            {
                scText.text = from.ToString();
            });
        }
        else
        {
            int to = GetCurrency(code) + tempHC;
            int from = int.Parse(hcText.text);
            DOTween.To(() => from, x => from = x, to, 0.5f).OnUpdate(()=>
            {
                hcText.text = from.ToString();
            });
        }
    }

    public void AddCurrency(string code, int amount)
    {
        SetCurrency(code, GetCurrency(code) + amount);
    }

    /// <summary>
    /// Only the displayed value changes: with HC at 10, a pending 5 tweens the label to 15 while
    /// the stored balance stays 10.
    /// </summary>
    public void AddTempCurrency(string code, int amount)
    {
        if(code.Equals("SC"))
            tempSC += amount;
        else
            tempHC += amount;

        UpdateText(code);
    }

    /// <summary>
    /// Writes stored plus pending and clears the pending amount. The label already shows that sum,
    /// so update is false to skip a second tween; in the example above, the stored balance becomes
    /// 15.
    /// </summary>
    public void SaveTempCurrency(string code)
    {
        if(code.Equals("SC"))
        {
            SetCurrency(code, GetCurrency(code) + tempSC, false);
            tempSC = 0;
        }
        else
        {
            SetCurrency(code, GetCurrency(code) + tempHC, false);
            tempHC = 0;
        }
    }
            


    /// <summary>
    /// No lower bound is applied here; CakePanel checks the balance before calling it.
    /// </summary>
    public void SubtractCurrency(string code, int amount)
    {
        SetCurrency(code, GetCurrency(code) - amount);
    }

    public void SetCurrency(string code, int amount, bool update = true)
    {
        Currency curr = GalnoDor.DbManager.get.currencies.Find(x => x.code.Equals(code));
        curr.amount = amount;
        curr.Save();

        if(update)
        {
            UpdateText(code); 
        }
    }

    public int GetCurrency(string code)
    {
        return GalnoDor.DbManager.get.currencies.Find(x => x.code.Equals(code)).amount;
    }

    public void HideCurrency(bool onlyHardCurrency = false)
    {
        currenciesAnimator.SetBool("ShowingCurrencies", false);
        currenciesAnimator.SetBool("OnlyDiamonds", onlyHardCurrency);
    }

    public void ShowCurrency(bool onlyHardCurrency = false)
    {
        currenciesAnimator.SetBool("ShowingCurrencies", true);
        currenciesAnimator.SetBool("OnlyDiamonds", onlyHardCurrency);
    }
}
