/*
 * Drives the UI for browsing, buying and upgrading final toppings. Start builds the list the
 * player can browse from the DbManager toppings and the player's rank. Each arrow, buy or upgrade
 * action then changes the index or the current topping and calls SetupToppingInfo, which refreshes
 * the icon, name and popularity and then lets UpdateState pick the panels to show. Landing on a
 * topping that is unlocked and bought equips it in gameplay and saves it as current in the shared
 * CurrentState. Prices and popularity are strings with one semicolon-separated value per level.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

using System;

public class FinalToppingPanel : MonoBehaviour {

	[Header ("Selection section")]
	[SerializeField] Image toppingIcon;
	[SerializeField] Text toppingName;
	[SerializeField] Button leftArrow;
	[SerializeField] Button rightArrow;

	[Header ("Info section")]
	[SerializeField] GameObject infoPanel;
	[SerializeField] Text popularityText;
	[SerializeField] Slider powerSlider;

	[Header ("Transactions section")]
	[SerializeField] GameObject transactionsPanel;
	[SerializeField] Text pricesText;
	[SerializeField] Button buyButton;
	[SerializeField] Text selectedText;

	[Header ("Locked section")]
	[SerializeField] GameObject lockedInfoPanel;
	[SerializeField] Text rankText;
	[SerializeField] Image rankIcon;

	[Header ("Settings")]
	[SerializeField] Color disabledColor;
	[SerializeField] Color normalUpgradeColor;

	List<FinalTopping> finalToppings;
	FinalTopping currentFinalTopping;

	List<FinalTopping> finalToppingsList;

	int currentRank;
	int index = 0;

	enum ProgressionState { Upgradeable, Purchasable, Locked, Selected };

	void Start () {
		finalToppings = GalnoDor.DbManager.get.finalToppings;

		currentRank = GalnoDor.DbManager.get.GetCurrentRank ().id;
		finalToppingsList = new List<FinalTopping> ();

		// Toppings are added in table order while the rank unlocks them. The first locked one is
		// added as well, and the loop stops there. With minRankToUnlock 1, 1, 3, 5 and rank 2, the
		// list holds the first three.
		for (int i = 0; i < finalToppings.Count; i++) {
			if (finalToppings[i].minRankToUnlock <= currentRank) {
				finalToppingsList.Add (finalToppings [i]);
			} else {
				finalToppingsList.Add (finalToppings [i]);
				break;
			}
		}

		currentFinalTopping = finalToppingsList.First(x => x.idName.Equals(GalnoDor.DbManager.get.currentState.currentFinalTopping));
		// The index comes from the row id, so a topping's id must equal its list position plus
		// one.
		index = currentFinalTopping.id - 1;
		SetupToppingInfo (true);
	}

	void SetupToppingInfo (bool avoidInstantiation = false) {
		// Start passes true so that the topping already in play is not rebuilt. Later calls equip
		// a Selected topping and save its idName.
		if (!avoidInstantiation) {
			if (GetCurrentState ().Equals (ProgressionState.Selected)) {
				GameplayManager.get.MakeOrReplaceFinalTopping (currentFinalTopping);
				GalnoDor.DbManager.get.currentState.currentFinalTopping = currentFinalTopping.idName;
				GalnoDor.DbManager.get.currentState.Save ();
			}
		}
		// Levels are 1-based, so level 1 uses imagesByLevel[0]. A locked topping shows a black
		// icon and "?????" in place of its localized name.
		toppingIcon.sprite = GameplayManager.get.finalToppingPrefabs.First (x => x.gameObject.name.Equals (currentFinalTopping.idName)).imagesByLevel [currentFinalTopping.currentLevel-1];
		toppingIcon.color = currentRank < currentFinalTopping.minRankToUnlock ? Color.black : Color.white;
		string localizeId = GalnoDor.DbManager.get.finalToppings [currentFinalTopping.id-1].showName;
		if (currentRank < currentFinalTopping.minRankToUnlock) {
			toppingName.text = "?????";
		} else {
			toppingName.text = GalnoDor.DbManager.get.Localize(localizeId);
		}

		// popularity holds one value per level: "5;8;12" shows " + 8" at level 2.
		popularityText.text = " + " + float.Parse(currentFinalTopping.popularity.Split (';') [currentFinalTopping.currentLevel-1].Trim(), System.Globalization.CultureInfo.InvariantCulture).ToString();

		powerSlider.value = currentFinalTopping.currentLevel-1;
		UpdateState ();
	}

	void UpdateState () {
		switch (GetCurrentState ()) {
			// The first prices entry is the purchase price. The buy button is disabled and tinted
			// when soft currency is short of it.
			case ProgressionState.Purchasable:
				transactionsPanel.SetActive (true);
				buyButton.gameObject.SetActive (true);
				infoPanel.SetActive (true);
				pricesText.text = currentFinalTopping.prices.Split (';')[0].Trim();
				lockedInfoPanel.SetActive (false);
				pricesText.gameObject.SetActive (true);
				selectedText.gameObject.SetActive (false);
				int priceBuy = int.Parse (currentFinalTopping.prices.Split (';')[0].Trim());
				buyButton.interactable = CurrencyManager.get.GetCurrency ("SC") >= priceBuy;
				if (!buyButton.interactable) {
					buyButton.image.color = disabledColor;
				} else {
					buyButton.image.color = normalUpgradeColor;
				}
				break;
			case ProgressionState.Locked:
				transactionsPanel.SetActive (false);
				pricesText.gameObject.SetActive (false);
				infoPanel.SetActive (false);
				lockedInfoPanel.SetActive (true);
				rankText.text = currentFinalTopping.minRankToUnlock.ToString ();
				selectedText.gameObject.SetActive (false);
				break;
			case ProgressionState.Selected:
				buyButton.gameObject.SetActive (false);
				pricesText.gameObject.SetActive (false);
				selectedText.gameObject.SetActive (true);
				// Scales the label up to 1.2 times over half a second, then back to normal size.
				selectedText.transform.DOScale (Vector3.one * 1.2f, .5f).OnComplete (() => selectedText.transform.DOScale (1, .5f));
				transactionsPanel.SetActive (true);
				lockedInfoPanel.SetActive (false);
				infoPanel.SetActive (true);
				break;
		}

		// The arrows are disabled at the ends of the list, and NextSat and PrevSat also clamp the
		// index.
		leftArrow.interactable = !(index == 0);
		rightArrow.interactable = !(index == finalToppingsList.Count - 1);
	}

	ProgressionState GetCurrentState () {
		// The checks run in order: unlocked but not bought is Purchasable, below the required rank
		// is Locked, and unlocked and bought is Selected.
		if (currentRank >= currentFinalTopping.minRankToUnlock && !currentFinalTopping.purchased) {
			return ProgressionState.Purchasable;
		} else if (currentRank < currentFinalTopping.minRankToUnlock) {
			return ProgressionState.Locked;
		} else {
			return ProgressionState.Selected;
		}
	}

	public void NextSat () {
		index = Mathf.Clamp (index + 1, 0, finalToppingsList.Count - 1);
		currentFinalTopping = finalToppingsList [index];
		SetupToppingInfo ();
		GameplayManager.get.audioManager.ArrowButton ();
	}

	public void PrevSat () {
		index = Mathf.Clamp (index - 1, 0, finalToppingsList.Count - 1);
		currentFinalTopping = finalToppingsList [index];
		SetupToppingInfo ();
		GameplayManager.get.audioManager.ArrowButton ();
	}

	public void UpgradeSat () {
		// The prices entry at index currentLevel is the cost of the next level. With
		// "100;250;600", a level 1 topping upgrades for 250 and a level 2 topping for 600. Nothing
		// happens when soft currency is short.
		int priceUpgrade = int.Parse (currentFinalTopping.prices.Split (';')[currentFinalTopping.currentLevel].Trim());
		if (CurrencyManager.get.GetCurrency ("SC") >= priceUpgrade) {
			CurrencyManager.get.SubtractCurrency ("SC", priceUpgrade);
			currentFinalTopping.currentLevel++;
			currentFinalTopping.Save ();
			SetupToppingInfo ();
		}
	}

	/// <summary>
	/// After the purchase is marked, SetupToppingInfo sees the Selected state and equips the
	/// topping at once.
	/// </summary>
	public void BuySat () {
		int priceBuy = int.Parse (currentFinalTopping.prices.Split (';')[0].Trim());
		if (CurrencyManager.get.GetCurrency ("SC") >= priceBuy) {
			CurrencyManager.get.SubtractCurrency ("SC", priceBuy);
			currentFinalTopping.purchased = true;
			currentFinalTopping.Save ();
			SetupToppingInfo ();
		}
	}
}
