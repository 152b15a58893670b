/*
 * Plays whole stacking runs through Game and checks what the scene, the screen text, the log and
 * the database show at each step. Sections gives the sections placed on the current cake view, Row
 * reads one row through the SQL manager, and Count counts exact whole lines so that repeated
 * haptic or sound entries can be told apart. Each test starts from a fresh data folder, so
 * currency, rank and exposed cakes begin from the shipped database, and each ends by checking that
 * no exception was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalnoDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
	/// <summary>
	/// In hierarchy order: index 0 is the first section placed and [^1] the top one.
	/// </summary>
	static RocketSection[] Sections() => Game.Find<BuildingManager>().currentCakeView.GetComponentsInChildren<RocketSection>();

	/// <summary>
	/// Single throws unless exactly one row matches; the default condition "1" holds for every row,
	/// so it suits one-row tables such as CurrentState.
	/// </summary>
	static T Row<T>(string table, string where = "1") where T : new() =>
		DbManager.get.sqlManager.Query<T>("SELECT * FROM " + table + " WHERE " + where).Single();

	/// <summary>
	/// Whole lines only, so an entry is not counted inside a longer line.
	/// </summary>
	static int Count(string text, string line) => text.Split('\n').Count(l => l == line);

	[Fact]
	public void StackingRunNarrowsMeltsRisesDecoratesAndEndsBelowTheMinimumWidth()
	{
		using var game = new Game();
		var building = Game.Find<BuildingManager>();
		var background = Game.Find<Background>().transform;
		var rotator = building.GetComponentInChildren<ParticleSystem>();
		var stars = background.GetComponentsInChildren<Star3d>();
		// Starting height, compared after twenty sections to show the camera rose.
		float camera = Camera.main.transform.position.y;
		Assert.Equal(3, stars.Length);
		Assert.Equal(new[] { 4f, 6.5f, 9f }, stars.Select(s => s.transform.position.y));

		// At .8 of the width the first section gets the zone 1 cake material, with the cream on
		// the second material at scale 1.
		game.TapAt(.8f);
		var first = Sections()[0].GetComponent<Renderer>();
		Assert.Equal("cake_vanilla_zone1", first.material.name);
		Assert.Equal(1, first.materials[1].mainTextureScale.y);

		// A tap near the full width gives a neutral section whose cream stretches over the next
		// half second.
		game.TapAt(.99f);
		var melting = Sections()[1].GetComponent<Renderer>();
		Assert.Equal("neutral", melting.material.name);
		float cream = melting.materials[1].mainTextureScale.y;
		game.Wait(.5f);
		Assert.InRange(cream, .9f, 1.03f);
		Assert.True(melting.materials[1].mainTextureScale.y > cream);

		// Points equal the sections placed. The first star gains particles at 8 and has shrunk to
		// zero by 9; the rainbow stops at 9 and plays again at 10 with alpha .2.
		for (int i = 3; i <= 20; i++)
		{
			game.TapAt(.99f);
			Assert.Contains("text Points: " + i + "\n", game.Screen);
			if (i == 7) Assert.All(stars, s => Assert.Null(s.GetComponentInChildren<ParticleSystem>()));
			if (i == 8) Assert.NotNull(stars[0].GetComponentInChildren<ParticleSystem>());
			if (i == 9) Assert.Equal(0, stars[0].transform.localScale.x, 3);
			if (i == 9) Assert.False(rotator.isPlaying);
			if (i == 10) Assert.True(rotator.isPlaying && rotator.main.startColor.a == .2f);
			// A fourth background piece appears only after 18, at height 15.
			if (i == 18) Assert.Equal(3, background.childCount);
		}
		Assert.Equal(4, background.childCount);
		Assert.Equal(15, background.GetChild(3).localPosition.y);
		Assert.Matches("^(Cloud|Balloon)", background.GetChild(3).name);
		Assert.True(Camera.main.transform.position.y > camera + 8);
		// The rainbow's alpha climbs to .8 at level 4.
		for (int i = 21; i <= 40; i++) game.Run("key K");
		Assert.Equal(.8f, rotator.main.startColor.a);

		// This tap ends the run, leaving the last section .25 wide.
		game.Run("tap");
		var sections = Sections();
		Assert.True(building.endGame);
		Assert.Equal(41, sections.Length);
		Assert.Equal(.25f, sections[^1].transform.localScale.x);
		// No section is wider than the one below it.
		for (int i = 1; i < sections.Length; i++)
			Assert.True(sections[i].transform.localScale.x <= sections[i - 1].transform.localScale.x);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void FailedRunShowsGameOverDropsTheCakeAndReloadsGameplay()
	{
		using var game = new Game();
		// Kept so the reload can be seen to replace and destroy it.
		var manager = Game.Find<GameplayManager>();
		// At rank 2 the first star, and so the pass line, is at 6 sections: 5 fall.
		DbManager.get.currentState.currentRank = 2;
		// Four good taps and a miss at .1 leave 5 sections, short of the 6 needed.
		for (int i = 0; i < 4; i++) game.TapAt(.97f);
		game.TapAt(.1f);
		var top = Sections()[^1].transform;
		// Height before the fall, to show the top section dropping.
		float y = top.position.y;
		game.Wait(1.5f);
		Assert.Contains("text GameOver: Game over\n", game.Screen);
		Assert.True(top.position.y < y - .1f);
		Assert.Equal(1, Count(game.Log, "Haptic Failure"));
		// At 2.7 s after the miss the gameplay scene has reloaded.
		game.Wait(1.2f);
		Assert.NotSame(manager, Game.Find<GameplayManager>());
		// Unity's bool conversion is false once the object is destroyed.
		Assert.False(manager);
		Assert.Contains("text Points: 0\n", game.Screen);
		Assert.DoesNotContain("GameOver", game.Screen);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void SuccessfulRunsPlayToppingGameShowResultsAndExposeTheCake()
	{
		using var game = new Game(online: true);
		var db = DbManager.get;
		// 11 of the 12 slots taken (shelf 2 column 1 free); the lowest earner is on shelf 3 column 2.
		for (int i = 0; i < 12; i++)
			if (i != 5)
			{
				var cake = new ExposedCake { idName = "ov_cake_lemon", currentShelf = i / 4 + 1, currentColumn = i % 4, incomePerHour = i == 10 ? 1 : 100,
					durability = 10, maxCapacity = 1e6f, lastHarvest = DateTime.Now, caducityDate = DateTime.Now.AddDays(1), currentLevel = 1 };
				// Added both to the in-memory list the game reads and to the table the assertions
				// read.
				db.exposedCakes.Add(cake);
				cake.Save();
			}
		// Index 1 is topping_candle: bought at level 2 and selected, it is used up by the run,
		// which leaves it unbought at level 1 and puts cherry back as selected.
		var candle = db.finalToppings[1];
		candle.purchased = true;
		candle.currentLevel = 2;
		candle.Save();
		db.currentState.currentFinalTopping = candle.idName;
		db.currentState.Save();

		// Ten good taps and a miss make 11 floors; no time bar appears before the run ends.
		for (int i = 0; i < 10; i++) game.TapAt(.97f);
		Assert.DoesNotContain("TimeBar", game.Screen);
		game.TapAt(.1f);
		var cakeView = GameplayManager.get.currentCakeView;
		var topping = GameplayManager.get.currentFinalTopping.transform;
		Assert.True(topping.gameObject.activeSelf);
		// After 1.6 s the topping sits on the top section, parented to the cake view, and the
		// topping game has begun.
		game.Wait(1.6f);
		Assert.Same(cakeView.transform, topping.parent);
		Assert.Equal(Sections()[^1].transform.position.y, topping.position.y, 2);
		Assert.Equal(1, Count(game.Log, "Haptic Success"));
		Assert.NotNull(Game.Find<GameTopping>());
		Assert.Contains("image TimeBarFilling: time_bar_filling fill 0.98\n", game.Screen); // 0.1 s of 5 s drained
		// Each tap in the topping game spawns one particle clone on the cake view.
		game.Run("tap 300 900", "tap 700 1200");
		Assert.Equal(2, cakeView.GetComponentsInChildren<ParticleSystem>().Count(p => p.name.EndsWith("(Clone)")));

		// Once the topping game and the results are over, the results screen and the exposed cake
		// can be checked.
		game.Wait(7);
		var screen = game.Screen;
		Assert.Contains("text Popularity: 24\n", screen);
		Assert.Contains("text Floors: 11\n", screen);
		Assert.Contains("text FinalPrice: 105\n", screen);
		Assert.Contains("image Star2: star\n", screen);
		Assert.DoesNotContain("image Star3", screen);
		Assert.Contains("text CurrentExp: 20\n", screen);
		var exposed = db.sqlManager.Query<ExposedCake>("SELECT * FROM ExposedCake");
		Assert.Equal(12, exposed.Count);
		// The new cake fills the one free slot, shelf 2 column 1.
		Assert.Contains(exposed, c => c.idName == "ov_cake_vanilla" && c.currentShelf == 2 && c.currentColumn == 1 && c.stars == 2 && c.incomePerHour == 26.4f);
		var consumed = Row<FinalTopping>("FinalTopping", "idName = 'topping_candle'");
		Assert.False(consumed.purchased);
		Assert.Equal(1, consumed.currentLevel);
		Assert.Equal("topping_cherry", Row<CurrentState>("CurrentState").currentFinalTopping);
		Assert.Contains("PlayFab UpdateUserData Progresion Info (", game.Log);

		// All 12 slots full: the next cake takes the lowest earner's place.
		game.Run("call GameplayManager.PlayAgain", "wait 0.5");
		for (int i = 0; i < 10; i++) game.TapAt(.97f);
		game.TapAt(.1f);
		game.Wait(9);
		exposed = db.sqlManager.Query<ExposedCake>("SELECT * FROM ExposedCake");
		Assert.Equal(12, exposed.Count);
		Assert.DoesNotContain(exposed, c => c.incomePerHour == 1);
		// The cake earning 1 an hour is gone and the new one holds its slot, shelf 3 column 2.
		Assert.Contains(exposed, c => c.idName == "ov_cake_vanilla" && c.currentShelf == 3 && c.currentColumn == 2 && c.incomePerHour == 16.5f);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void KeyTAddsExperienceAndARankUpCarriesTheRest()
	{
		using var game = new Game();
		var bar = UnityEngine.Object.FindObjectsOfType<Image>().Single(i => i.name == "RankBar").rectTransform;
		// The bar is 300 wide when full. At rank 1, 100 experience gives 3 per point, so 80 shows
		// 240.
		game.Run("key T", "wait 1", "key T", "wait 1");
		Assert.Contains("text CurrentExp: 80\ntext TotalExp: 100\ntext Rank: 1\n", game.Screen);
		Assert.Equal(240, bar.sizeDelta.x, 1);
		// 120 passes rank 1's 100: the stored state moves at once to rank 2 with 20 carried over,
		// while the screen and bar still show rank 1.
		game.Run("key T");
		Assert.Contains("text CurrentExp: 120\ntext TotalExp: 150\ntext Rank: 1\n", game.Screen);
		var state = Row<CurrentState>("CurrentState");
		Assert.Equal((2, 20f, 120f), (state.currentRank, state.currentRankExp, state.totalExp));
		// One second sampled frame by frame: the bar fills to about 295, drops to 0, then grows to
		// 40, which is 20 of rank 2's 150 at 2 per point.
		var widths = Enumerable.Range(0, 60).Select(_ => { game.Wait(1 / 60f); return bar.sizeDelta.x; }).ToList();
		int reset = widths.IndexOf(0);
		Assert.Equal(295, widths[reset - 1], 1);
		Assert.Equal(40, widths[^1], 1);
		Assert.Contains("text CurrentExp: 20\ntext TotalExp: 150\ntext Rank: 2\n", game.Screen);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void AscensionSpreadsSpaceCoinsUpTheParallaxAndFadesThemOut()
	{
		using var game = new Game();
		game.Run("call Ascension.AddSpaceObjects");
		var coins = Game.Find<Parallax>().GetComponentsInChildren<SpaceCurrency>();
		// maxheight 100 / MiniGameCurrencyDistance 20 + 10; each step 20 ± MiniGameCurrencyMargin 5, sometimes 40 more.
		Assert.Equal(15, coins.Length);
		// Starting from 40 makes the first gap count from where the coins begin.
		var ys = coins.Select(c => c.transform.localPosition.y).Prepend(40).ToList();
		Assert.All(ys.Skip(1).Select((y, i) => y - ys[i]), d => Assert.True(d >= 15 && d < 25 || d >= 55 && d < 65));
		// Each coin sits in one of four lanes.
		Assert.All(coins, c => Assert.Contains(c.transform.localPosition.x, new[] { -18f, -6f, 6f, 18f }));
		// Removal fades the coins out; by .75 s they are destroyed.
		game.Run("call Ascension.RemoveSpaceObjects", "wait 0.25");
		Assert.All(coins, c => Assert.InRange(c.GetComponent<SpriteRenderer>().color.a, .2f, .8f));
		game.Wait(.5f);
		Assert.All(coins, c => Assert.False(c));
		Assert.DoesNotContain("Exception:", game.Log);
	}

	/// <summary>
	/// The query maps its two columns onto these properties by name.
	/// </summary>
	class Settings { public bool allowVibration { get; set; } public bool musicMuted { get; set; } }

	[Fact]
	public void SettingsToggleTheMenuVibrationAndSoundAndHapticsFollowThem()
	{
		using var game = new Game();
		game.Run("call SettingsPanel.OpenSettingsMenu");
		Assert.Contains("image SettingsMenu: settings_menu\n", game.Screen);
		// A second OpenSettingsMenu closes the menu; the two toggles turn vibration off and mute
		// the music.
		game.Run("call SettingsPanel.OpenSettingsMenu", "call SettingsPanel.AllowVibration", "call SettingsPanel.AllowSound");
		Assert.DoesNotContain("SettingsMenu", game.Screen);
		Assert.Contains("image Icon: vibration_off\nimage Icon: music_off\n", game.Screen);
		var stored = DbManager.get.sqlManager.Query<Settings>("SELECT allowVibration, musicMuted FROM UserSettings").Single();
		Assert.Equal((false, true), (stored.allowVibration, stored.musicMuted));
		Assert.EndsWith("Music muted\n", game.Log);

		// Muted and without vibration: no effects, and no haptic when the run fails.
		game.TapAt(.8f);
		game.TapAt(.1f);
		game.Wait(3);
		Assert.DoesNotContain("SFX", game.Log);
		Assert.DoesNotContain("Haptic", game.Log);

		// The reloaded gameplay keeps the settings; unmuting brings the effects back. Vibration is
		// allowed again, but API 23 is too old for haptics.
		Assert.Contains("image Icon: vibration_off\nimage Icon: music_off\n", game.Screen);
		game.Run("call SettingsPanel.AllowSound", "call SettingsPanel.AllowVibration");
		Assert.Contains("image Icon: vibration_on\nimage Icon: music_on\n", game.Screen);
		// Takes effect for the gameplay reloaded by key R.
		SystemInfo.operatingSystem = "Android OS 6.0 / API-23";
		game.Run("key R", "wait 0.5");
		game.TapAt(.8f);
		Assert.Equal(1, Count(game.Log, "SFX stackBlock"));
		game.TapAt(.1f);
		game.Wait(1);
		// One stackBlock sound for each tap, including the missed one.
		Assert.Equal(2, Count(game.Log, "SFX stackBlock"));
		Assert.DoesNotContain("Haptic", game.Log);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void ScenePiecesDoTheirPart()
	{
		// Steps frame by frame until gameplay exists, so the opening animations are seen from
		// their start.
		using var game = new Game(toGameplay: false);
		while (Game.Find<GameplayManager>() == null) Engine.Step();
		Assert.Null(Game.Find<DevPanel>()); // removed on wake, with its button
		Assert.DoesNotContain("ShowHiddenButton", game.Screen);

		// The bubble pops in over .75 s, holds, shrinks away over 1.75 s from 1 s, and is then
		// removed; the hint's hand fades from 1 s.
		Assert.Contains("text Message: Tap to stack!", game.Screen);
		var pop = Game.Find<FeedbackMessage>();
		var bubble = pop.container.transform;
		var hand = Game.Named<Image>("Hand");
		// At 2.8 s, past the 2.75 s end of the shrink, the bubble is removed.
		Assert.Equal(0, bubble.localScale.x, 3);
		Assert.Equal(1, hand.color.a);
		game.Wait(.4f);
		Assert.InRange(bubble.localScale.x, .4f, .6f);
		game.Wait(.5f);
		Assert.Equal(1, bubble.localScale.x, 3);
		game.Wait(1);
		Assert.InRange(bubble.localScale.x, .1f, .4f);
		Assert.InRange(hand.color.a, .01f, .99f);
		game.Wait(.9f);
		Assert.True(pop == null);
		Assert.DoesNotContain("Tap to stack!", game.Screen);

		var animator = Game.Find<animatePeople>().GetComponent<Animator>();
		// The animator's parameters are read from its private dictionary.
		var parameters = (Dictionary<string, object>)typeof(Animator).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(animator);
		Assert.Equal(1, parameters["anim"]);

		// A tap on the TextureQuad (centre at -2,-2, 1.5 wide) at uv (.75, .25).
		game.Run("tap 228 120");
		var quad = Game.Find<PaintMesh>().transform.GetChild(0);
		var mark = quad.GetChild(0);
		// u .75 maps to x = .75 - .5 = .25.
		Assert.Equal(.25f, mark.localPosition.x, 3);
		Assert.Equal(-.1875f, mark.localPosition.y, 3); // y scaled by half the quad's width
		Assert.Equal(.02f, mark.localScale.x, 3);

		var record = Game.Find<RecordLine>();
		for (int i = 0; i < 8; i++) game.TapAt(.97f); // with the tap above, nine placed
		// One frame so the particle state reflects the last tap.
		Engine.Step();
		Assert.False(record.explosionParticles.isPlaying);
		game.TapAt(.97f); // the 11th section, at 5, reaches the line
		Engine.Step();
		Assert.True(record.explosionParticles.isPlaying);
		// After .6 s the record line, its text, the hand and the Line image have faded to zero.
		game.Wait(.6f);
		Assert.Equal(0, record.lines.color.a);
		Assert.Equal(0, record.recordText.color.a);
		Assert.Equal(0, hand.color.a);
		Assert.Equal(0, Game.Named<Image>("Line").color.a);
		Assert.DoesNotContain("Exception:", game.Log);
	}
}
