/*
 * Places cakes straight into the database and the in-memory list, switches to the orbit scene, and
 * checks how the showcase lays them out and pays their bounties, both offline and online. Expose
 * builds a row that earns 10 an hour up to 50, harvested and spoiling a given number of hours from
 * now; View finds a cake's view by its clone name, and Part searches a view's children depth first
 * for a name. Offline, nothing is paid; online, a full cake pays its capacity and a spoiled one
 * pays what it earned and is then removed.
 */
using System;
using System.Linq;
using GalnoDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ShowcaseTests
{
	/// <summary>Exposes a cake harvested some hours ago that spoils in some hours (10 coins an hour, 50 at most).</summary>
	static ExposedCake Expose(string cake, int shelf, int column, double harvestedAgo, double spoilsIn)
	{
		// The ov_ prefix is the name View looks for.
		var row = new ExposedCake { idName = "ov_" + cake, currentShelf = shelf, currentColumn = column, incomePerHour = 10, maxCapacity = 50,
			durability = 5, caducityDate = DateTime.Now.AddHours(spoilsIn), lastHarvest = DateTime.Now.AddHours(-harvestedAgo), currentLevel = 1, stars = 2 };
		row.Save();
		// Saved and listed, so both the scene and the DbManager lists see the cake.
		DbManager.get.exposedCakes.Add(row);
		return row;
	}

	static ExposedCakeView View(ExposedCake row) => Object.FindObjectsOfType<ExposedCakeView>().Single(v => v.name == row.idName + "(Clone)");
	/// <summary>
	/// Depth first; null when no descendant has that name.
	/// </summary>
	static GameObject Part(Transform t, string name) =>
		Enumerable.Range(0, t.childCount).Select(t.GetChild).Select(c => c.name == name ? c.gameObject : Part(c, name)).FirstOrDefault(g => g != null);
	static GameObject Part(ExposedCakeView view, string name) => Part(view.transform, name);

	[Fact]
	public void OfflineShowcaseLaysOutShelvesAndCakesButPaysNothing()
	{
		using var game = new Game();
		Assert.DoesNotContain("FullCakeNotification", game.Screen);
		// Ten hours at 10 an hour reaches the cap of 50; the others have earned 10.
		var rows = new[] { Expose("cake_vanilla", 1, 0, 10, 5), Expose("cake_chocolate", 2, 1, 1, 5), Expose("cake_strawberry", 3, 2, 1, 5), Expose("cake_lemon", 3, 3, 1, 5) };
		game.Run("call GameplayManager.SwapToOrbitScene", "wait 1");
		Assert.NotNull(Game.Find<OverviewManager>());
		Assert.Contains("text NoInternet:", game.Screen);
		Assert.Contains("text ShelfCap1: < 100$\n", game.Screen);
		Assert.Contains("text ShelfCap2: < 500$\n", game.Screen);
		Assert.Contains("text ShelfCap3: < 2000$\n", game.Screen);

		var shelves = Game.Find<ShowcaseManager>().shelfViews;
		Assert.Equal(4, Object.FindObjectsOfType<ExposedCakeView>().Length);
		// Columns 0 to 3 sit at x = 700 - 200 × column.
		foreach (var (row, x) in rows.Zip(new[] { 700f, 500, 300, 100 }))
		{
			var view = View(row);
			Assert.Same(shelves[row.currentShelf - 1].transform, view.transform.parent);
			Assert.Equal(x, view.GetComponent<RectTransform>().anchoredPosition.x);
		}

		// Offline nothing becomes harvestable.
		Assert.False(Part(View(rows[0]), "Shadow").activeSelf);
		// Offline the call pays nothing: SC stays 200.
		View(rows[0]).GetBounty();
		Assert.Equal(200, Game.Stored("SC"));

		// The full cake is announced back in gameplay.
		game.Run("call OverviewManager.SwapToGameplay", "wait 0.6");
		Assert.NotNull(Game.Find<GameplayManager>());
		Assert.Contains("text FullCakeNotification:", game.Screen);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void OnlineShowcasePaysBountiesAndRemovesSpoiledCakesAfterTheirLastHarvest()
	{
		using var game = new Game(online: true);
		var full = Expose("cake_vanilla", 1, 0, 10, 5);
		// Spoiled an hour ago, two hours after harvest, so 20 is waiting.
		var spoiled = Expose("cake_chocolate", 1, 1, 2, -1);
		var young = Expose("cake_lemon", 2, 0, 0, 5);
		game.Run("call GameplayManager.SwapToOrbitScene", "wait 1");
		Assert.DoesNotContain("NoInternet", game.Screen);
		Assert.True(Part(View(full), "Shadow").activeSelf);
		Assert.True(Part(View(full), "BountyPanel").activeSelf);
		Assert.False(Part(View(spoiled), "BountyPanel").activeSelf);
		Assert.Equal(new Color(.4f, .4f, .4f), Part(View(spoiled), "Cake").GetComponent<Image>().color);
		Assert.Equal(Color.white, Part(View(full), "Cake").GetComponent<Image>().color);
		// Harvested just now: nothing to collect yet.
		Assert.False(Part(View(young), "Shadow").activeSelf);
		View(young).GetBounty();
		Assert.Equal(200, Game.Stored("SC"));

		var fullView = View(full);
		// The second call pays nothing more: 200 + 50 = 250, and the harvest time is reset to now.
		fullView.GetBounty();
		fullView.GetBounty();
		game.Wait(1);
		Assert.Equal(250, Game.Stored("SC"));
		Assert.Contains("text SC: 250\n", game.Screen);
		Assert.Contains("text BountyText: +50\n", game.Screen);
		Assert.InRange((DateTime.Now - DbManager.get.GetTable<ExposedCake>().Single(r => r.id == full.id).lastHarvest).TotalSeconds, 0, 5);
		Assert.False(Part(fullView, "Shadow").activeSelf);
		Assert.True(fullView);

		var spoiledView = View(spoiled);
		// 250 + 20 = 270; the spoiled cake then leaves the view, the table and the list, so two
		// views remain.
		spoiledView.GetBounty();
		game.Wait(.6f);
		Assert.Equal(270, Game.Stored("SC"));
		Assert.True(spoiledView == null);
		Assert.DoesNotContain(DbManager.get.GetTable<ExposedCake>(), r => r.id == spoiled.id);
		Assert.DoesNotContain(spoiled, DbManager.get.exposedCakes);
		Assert.Equal(2, Object.FindObjectsOfType<ExposedCakeView>().Length);

		// Collected: no full-cake notice back in gameplay.
		game.Run("call OverviewManager.SwapToGameplay", "wait 0.6");
		Assert.NotNull(Game.Find<GameplayManager>());
		Assert.DoesNotContain("FullCakeNotification", game.Screen);
		Assert.DoesNotContain("Exception:", game.Log);
	}
}
