/*
 * Drives a cake selection screen. It builds a browsable list from the database's cakes, shows the
 * selected cake's stats, icon and name, and offers buying, upgrading or a locked notice depending
 * on the cake's state. Arrow buttons move an index through the list, and each move calls
 * SetupCakeInfo. That method may rebuild the in-game cake and store it as the current one, then
 * UpdateState toggles the panels and prices. Purchases spend HC and upgrades spend SC through
 * CurrencyManager; both save the cake record and refresh the same way. Per-level values come from
 * semicolon-separated strings indexed by the cake's level.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

public class CakePanel : MonoBehaviour
{
    /// <summary>
    /// GetCurrentState picks one of these on every refresh, and the value decides which panels and
    /// buttons UpdateState shows.
    /// </summary>
    private enum ProgressionState
    {
        Purchasable,
        AlreadyMaxed,
        Locked,
        Upgradeable
    }
    [Header("Selection section")]
    [SerializeField]
    private Image cakeIcon; //Icon asigned to the current showing cake 
    [SerializeField]
    private Text rocketName;
    [SerializeField]
    private Button leftArrow;
    [SerializeField]
    private Button rightArrow;
    [SerializeField]
    private Image arrowUpgrade;
    [SerializeField]
    private Color arrowColor;

    [Header("Info section")]
    [SerializeField]
    private GameObject infoPanel;
    [SerializeField]
    private Text popularityText;
    [SerializeField]
    private Text caducityText;
    [SerializeField]
    private Slider powerSlider;

    [Header("Transactions section")]
    [SerializeField]
    private GameObject transactionsPanel;
    [SerializeField]
    private Text pricesText;
    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private Button upgrade;

    [Header("Locked section")]
    [SerializeField]
    private GameObject lockedInfoPanel;
    [SerializeField]
    private Text rankText;
    [SerializeField]
    private Image rankIcon;

    [Header("Settings")]
    [SerializeField]
    private Color disabledColor;
    [SerializeField]
    private Color normalBuyColor;
    [SerializeField]
    private Color normalUpgradeColor;

    private List<Cake> cakes; // All the cakes 
    private Cake currentViewCake; // Current showing cake
    private int currentRank; // rank id in player db, used in some checks 
    private int index; // Current index of the list

    [SerializeField]
    public Sprite[] rocketIcons;

    [SerializeField]
    private Image coinIcon;
    [SerializeField]
    private Sprite scSprite;
    [SerializeField]
    private Sprite hcSprite;

    private List<Cake> finalCakeList; // Final list with the unlocked cakes plus the next locked one
    /// <summary>
    /// currentRank is only set here, so every later check uses the rank that was read when the
    /// panel started.
    /// </summary>
    private void Start()
    {
        cakes = GalnoDor.DbManager.get.cakes;
        currentViewCake = GalnoDor.DbManager.get.GetCurrentCake();
        currentRank = GalnoDor.DbManager.get.GetCurrentRank().id;

        finalCakeList = new List<Cake>();

        //Check if there's a rank lower than the current one and push it, the rest are going to push the next one (locked cake to unlock)
        for (int i = 0; i < cakes.Count; i++)
        {
            // Cakes are taken in list order, and the first one above the player's rank is added as
            // a locked preview and ends the loop. For example, with minimum ranks 1, 1, 3, 5 and
            // rank 2, the list gets the first three cakes.
            if (cakes[i].minRankToUnlock <= currentRank)
                finalCakeList.Add(cakes[i]);
            else
            {
                finalCakeList.Add(cakes[i]);
                break;
            }
        }

        // The position is derived from the id, so a current cake with id 3 starts at index 2. This
        // relies on ids starting at 1 and following list order.
        index = currentViewCake.id - 1;
        // Passing true only fills the UI, so opening the panel neither rebuilds nor re-saves the
        // current cake.
        SetupCakeInfo(true);
    }

    private void SetupCakeInfo(bool avoidInstantiation = false)
    {
        if (!avoidInstantiation)
        {
            // A purchased cake that is not the current one reports AlreadyMaxed, so browsing onto
            // any purchased cake makes it the current one. Locked and unpurchased cakes are only
            // displayed.
            if (GetCurrentState().Equals(ProgressionState.Upgradeable) || GetCurrentState().Equals(ProgressionState.AlreadyMaxed))
            {
                GameplayManager.get.buildingManager.MakeOrReplaceCake(currentViewCake.idName);
                GameplayManager.get.buildingManager.RestartBuilding();

                // Storing the id name changes what GetCurrentState returns, so the UpdateState
                // call below can then report Upgradeable for the cake just selected.
                GalnoDor.DbManager.get.currentState.currentCake = currentViewCake.idName;
                GalnoDor.DbManager.get.currentState.Save();
            }
        }

        // Popularity and caducity hold one entry per level, so level 1 reads entry 0 and level 3
        // reads entry 2.
        popularityText.text = " + " + currentViewCake.popularity.Split(';')[currentViewCake.currentLevel-1].Trim();
        caducityText.text = currentViewCake.caducity.Split(';')[currentViewCake.currentLevel-1].Trim();
        
        cakeIcon.sprite = rocketIcons.First(x => x.name.Equals(currentViewCake.iconName));
        // Cakes above the player's rank are tinted black as a silhouette, and their name is
        // replaced below.
        cakeIcon.color = (currentRank < currentViewCake.minRankToUnlock) ? Color.black : Color.white;

        // The name is looked up at position id - 1 of the database list, so it depends on the same
        // id-to-position rule as Start.
        string name = GalnoDor.DbManager.get.cakes[currentViewCake.id - 1].showName;

        if ( currentRank < currentViewCake.minRankToUnlock )
            rocketName.text = "?????";
        else
            rocketName.text = GalnoDor.DbManager.get.Localize(name);

        // The slider is zero-based, so level 1 shows as 0.
        powerSlider.value =currentViewCake.currentLevel-1;

        UpdateState();
    }

    public void NextRocket()
    {
        // Clamping keeps the index inside the list; the arrows are also disabled at the ends by
        // UpdateState.
        index = Mathf.Clamp( index + 1, 0, finalCakeList.Count - 1 );
        currentViewCake = finalCakeList[index];
        SetupCakeInfo();
        GameplayManager.get.audioManager.ArrowButton();
    }

    public void PrevRocket()
    {
        index = Mathf.Clamp( index - 1, 0, finalCakeList.Count - 1 );
        currentViewCake = finalCakeList[index];
        SetupCakeInfo();
        GameplayManager.get.audioManager.ArrowButton();
    }

    private void ShowPrices( bool show )
    {
        pricesText.enabled = show;
        coinIcon.enabled = show;
    }
    /// <summary>
    /// Each case sets the transactions, info and locked panels for its state, because a previous
    /// state may have left them active. Arrow availability is set after the switch for every state.
    /// </summary>
    private void UpdateState()
    {
        switch (GetCurrentState())
        {
            case ProgressionState.AlreadyMaxed:
                transactionsPanel.SetActive(true);
                upgrade.gameObject.SetActive(false);
                infoPanel.SetActive(true);
                buyButton.gameObject.SetActive(false);
                lockedInfoPanel.SetActive(false);

                ShowPrices(false);
                break;
            case ProgressionState.Purchasable:
                transactionsPanel.SetActive(true);
                buyButton.gameObject.SetActive(true);
                infoPanel.SetActive(true);
                upgrade.gameObject.SetActive(false);

                // Entry 0 of prices is the purchase price in HC; entries from 1 on are upgrade
                // prices in SC.
                pricesText.text = currentViewCake.prices.Split(';')[0].Trim();

                coinIcon.sprite = hcSprite;
                int value = int.Parse ( currentViewCake.prices.Split(';')[0].Trim() );
                // The button is only interactable when the HC balance covers the price, and its
                // colour is set by hand to match.
                buyButton.interactable = CurrencyManager.get.GetCurrency("HC") >= value;
                
                if(!buyButton.interactable)
                {
                    buyButton.image.color = disabledColor;
                }
                else
                {
                    buyButton.image.color = normalBuyColor;
                }

                ShowPrices(true);

                lockedInfoPanel.SetActive(false);
                break;
            case ProgressionState.Locked:
                transactionsPanel.SetActive(false);
                infoPanel.SetActive(false);
                lockedInfoPanel.SetActive(true);
                rankText.text = currentViewCake.minRankToUnlock.ToString();

                break;
            case ProgressionState.Upgradeable:
                transactionsPanel.SetActive(true);
                upgrade.gameObject.SetActive(true);
                coinIcon.sprite = scSprite;
                ShowPrices(true);
                // The next upgrade costs entry currentLevel. With prices "100;50;80", a level 1
                // cake pays 50 SC to reach level 2 and a level 2 cake pays 80.
                int upgradePrice = int.Parse(currentViewCake.prices.Split(';')[currentViewCake.currentLevel].Trim());

                upgrade.interactable = CurrencyManager.get.GetCurrency("SC") >= upgradePrice;
                infoPanel.SetActive(true);
                if ( !upgrade.interactable )
                {
                    upgrade.image.color = disabledColor;
                    arrowUpgrade.color = Color.white;

                }
                    
                else
                {
                    upgrade.image.color = normalUpgradeColor;
                    arrowUpgrade.color = arrowColor;
                }

                buyButton.gameObject.SetActive(false);
                lockedInfoPanel.SetActive(false);

                pricesText.text = currentViewCake.prices.Split(';')[currentViewCake.currentLevel].Trim();

                break;
        }

        // An arrow is disabled at its end of the list; for example, index 0 disables the left one.
        leftArrow.interactable = !(index == 0);
        rightArrow.interactable = !(index == finalCakeList.Count - 1);
    }
    /// <summary>
    /// The HC balance is checked again at click time rather than relying on the button state. On
    /// success the refresh takes the full SetupCakeInfo path: the purchased cake is not yet
    /// current, so it gets built and stored as the current cake.
    /// </summary>
    public void BuyRocket()
    {
        int price = int.Parse (currentViewCake.prices.Split(';')[0].Trim());
       
        if ( CurrencyManager.get.GetCurrency("HC") >= price )
        {
            CurrencyManager.get.SubtractCurrency("HC", price);
            currentViewCake.purchased = true;
            currentViewCake.Save();

            SetupCakeInfo();
        }
        
    }
    /// <summary>
    /// The level rises by one after paying SC. The refresh rebuilds the current cake so the new
    /// level shows, and the state turns into AlreadyMaxed once the level reaches the number of
    /// price entries.
    /// </summary>
    public void UpgradeRocket()
    {
        int price = int.Parse(currentViewCake.prices.Split(';')[currentViewCake.currentLevel].Trim());

        if (CurrencyManager.get.GetCurrency("SC") >= price)
        {
            CurrencyManager.get.SubtractCurrency("SC", price);
            currentViewCake.currentLevel++;
            currentViewCake.Save();

            SetupCakeInfo();
        }
    }

    /// <summary>
    /// Checks run in order. Unpurchased cakes are Purchasable or Locked depending on rank.
    /// Purchased ones are Upgradeable only while they are the current cake and their level is below
    /// the number of price entries; otherwise they are AlreadyMaxed. With 3 entries, levels 1 and 2
    /// can upgrade and level 3 is maxed.
    /// </summary>
    private ProgressionState GetCurrentState()
    {
        if ( !currentViewCake.purchased && currentRank >= currentViewCake.minRankToUnlock )
        {
            return ProgressionState.Purchasable;
        }
        else if ( !currentViewCake.purchased && currentRank < currentViewCake.minRankToUnlock )
        {
            return ProgressionState.Locked;
        }
        else if ( currentViewCake.idName.Equals ( GalnoDor.DbManager.get.currentState.currentCake ) && currentViewCake.currentLevel < currentViewCake.prices.Split(';').Length )
        {
            return ProgressionState.Upgradeable;
        }
        else
        {
            return ProgressionState.AlreadyMaxed;
        }
    }
}
