/*
 * Drives the cake and topping shop panels and the currency counters through named calls, then
 * checks buttons and texts found by object name, the stored rows and the cake or topping object
 * that gameplay builds. Button and Text return the first live component with that name, and Row
 * reads a row by id through GetTable. On a fresh data folder SC starts at 200 and HC at 30, which
 * the worked numbers below begin from.
 */
using System.Linq;
using GalnoDor;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ShopTests
{
	static Button Button(string name) => Game.Named<Button>(name);
	static string Text(string name) => Game.Named<Text>(name).text;
	/// <summary>
	/// First throws when no row has that id.
	/// </summary>
	static T Row<T>(int id) where T : DbTable, new() => DbManager.get.GetTable<T>().First(r => r.id == id);

	[Fact]
	public void CakeShopBrowsesBuysWithHardCurrencyAndUpgradesWithSoft()
	{
		using var game = new Game();
		// Vanilla is first in the list, so there is no previous cake.
		Assert.False(Button("PrevCake").interactable);
		Assert.Equal("100", Text("CakePrice"));
		// The upgrade costs the 100 shown: SC 200 - 100 = 100, and the next price, 250, is beyond
		// reach, so the upgrade button is off.
		game.Run("call CakePanel.UpgradeRocket", "wait 0.6");
		Assert.Equal(100, Game.Stored("SC"));
		Assert.Equal(2, Row<Cake>(1).currentLevel);
		var vanilla = GameplayManager.get.currentCakeView;
		Assert.Contains("text SC: 100\n", game.Screen);
		Assert.Contains("text CakePrice: 250\n", game.Screen);
		Assert.Contains("text CakePopularity:  + 15\n", game.Screen);
		Assert.Contains("text CakeCaducity: 6\n", game.Screen);
		Assert.False(Button("UpgradeCake").interactable);

		// Too little hard currency: the button is off and a purchase is refused.
		game.Run("call CurrencyManager.SubtractCurrency HC 15", "call CakePanel.NextRocket");
		Assert.Equal("Chocolate cake", Text("CakeName"));
		Assert.Equal("20", Text("CakePrice"));
		Assert.False(Button("BuyCake").interactable);
		// The refused purchase changes neither currency, nor the row, nor the current cake.
		game.Run("call CakePanel.BuyRocket", "wait 0.1");
		Assert.Equal(15, Game.Stored("HC"));
		Assert.False(Row<Cake>(2).purchased);
		Assert.Same(vanilla, GameplayManager.get.currentCakeView);
		Assert.Equal("cake_vanilla", Row<CurrentState>(1).currentCake);

		// The locked cake at the end of the list.
		game.Run("call CakePanel.NextRocket", "call CakePanel.NextRocket");
		Assert.Equal("?????", Text("CakeName"));
		Assert.Equal("2", Text("CakeUnlockRank"));
		Assert.DoesNotContain("BuyCake", game.Screen);
		Assert.False(Button("NextCake").interactable);
		Assert.True(Button("PrevCake").interactable);

		// HC 15 + 15 = 30, less chocolate's 20 gives 10; the bought cake becomes current and its
		// new view replaces vanilla's, which is destroyed.
		game.Run("call CurrencyManager.AddCurrency HC 15", "call CakePanel.PrevRocket", "call CakePanel.BuyRocket", "wait 0.6");
		Assert.Equal(10, Game.Stored("HC"));
		Assert.Contains("text HC: 10\n", game.Screen);
		Assert.True(Row<Cake>(2).purchased);
		Assert.Equal("cake_chocolate", Row<CurrentState>(1).currentCake);
		Assert.Equal("cake_chocolate(Clone)", GameplayManager.get.currentCakeView.name);
		Assert.Same(GameplayManager.get.currentCakeView, GameplayManager.get.buildingManager.currentCakeView);
		Assert.True(vanilla == null);
		Assert.Contains("UpgradeCake", game.Screen);

		// Browsing back to a bought cake makes it the building cake again.
		game.Run("call CakePanel.PrevRocket", "wait 0.1");
		Assert.Equal("cake_vanilla", Row<CurrentState>(1).currentCake);
		Assert.Equal("cake_vanilla(Clone)", GameplayManager.get.currentCakeView.name);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void ToppingShopBuysWithSoftCurrencyAndTheSelectionReplacesTheFinalTopping()
	{
		using var game = new Game();
		var cherry = GameplayManager.get.currentFinalTopping;
		Assert.Equal("topping_cherry(Clone)", cherry.name);
		// A topping may list a price for each level; the first is the purchase price.
		DbManager.get.finalToppings[1].prices = "50;80;120";
		game.Run("call FinalToppingPanel.NextSat");
		Assert.Equal("Candle", Text("ToppingName"));
		Assert.Equal("50", Text("ToppingPrice"));
		Assert.True(Button("BuyTopping").interactable);
		Assert.Same(cherry, GameplayManager.get.currentFinalTopping);

		// SC 200 - 50 = 150; the bought topping is selected at once and replaces cherry's object.
		game.Run("call FinalToppingPanel.BuySat", "wait 0.6");
		Assert.Equal(150, Game.Stored("SC"));
		Assert.Contains("text SC: 150\n", game.Screen);
		Assert.True(Row<FinalTopping>(2).purchased);
		Assert.Equal("topping_candle", Row<CurrentState>(1).currentFinalTopping);
		Assert.Equal("topping_candle(Clone)", GameplayManager.get.currentFinalTopping.name);
		Assert.True(cherry == null);
		Assert.Contains("text ToppingSelected: Selected", game.Screen);
		Assert.DoesNotContain("BuyTopping", game.Screen);

		// Two steps on reach the locked topping; the selection stays on the candle.
		game.Run("call FinalToppingPanel.NextSat", "call FinalToppingPanel.NextSat");
		Assert.Equal("?????", Text("ToppingName"));
		Assert.Equal("2", Text("ToppingUnlockRank"));
		Assert.False(Button("NextTopping").interactable);
		Assert.Equal("topping_candle", Row<CurrentState>(1).currentFinalTopping);

		// Back at cherry, which is owned, it becomes selected again.
		game.Run("call FinalToppingPanel.PrevSat", "call FinalToppingPanel.PrevSat", "wait 0.1");
		Assert.False(Button("PrevTopping").interactable);
		Assert.Equal("topping_cherry", Row<CurrentState>(1).currentFinalTopping);
		Assert.Equal("topping_cherry(Clone)", GameplayManager.get.currentFinalTopping.name);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void CurrencyCountersCountUpAndTheRunCurrencyIsStoredOnlyWhenSaved()
	{
		using var game = new Game();
		// The amount is stored at once, while the counter counts up over about half a second.
		game.Run("call CurrencyManager.AddCurrency SC 50", "wait 0.25");
		Assert.Equal(250, Game.Stored("SC"));
		Assert.InRange(int.Parse(Text("SC")), 201, 249);
		game.Wait(.3f);
		Assert.Equal("250", Text("SC"));

		game.Run("call CurrencyManager.SubtractCurrency HC 10", "wait 0.6");
		Assert.Equal(20, Game.Stored("HC"));
		Assert.Equal("20", Text("HC"));

		// Run currency shows on the counter, 250 + 30 = 280, but is not stored.
		game.Run("call CurrencyManager.AddTempCurrency SC 30", "wait 0.6");
		Assert.Equal("280", Text("SC"));
		Assert.Equal(250, Game.Stored("SC"));
		// Saving stores 280.
		game.Run("call CurrencyManager.SaveTempCurrency SC", "wait 0.6");
		Assert.Equal(280, Game.Stored("SC"));
		Assert.Equal("280", Text("SC"));
		// The saved run currency is no longer added on top.
		game.Run("call CurrencyManager.AddCurrency SC 20", "wait 0.6");
		// 280 + 20 = 300, not 330.
		Assert.Equal(300, Game.Stored("SC"));
		Assert.Equal("300", Text("SC"));
		Assert.DoesNotContain("Exception:", game.Log);
	}
}
