/*
 * Checks how the game's database is prepared, versioned and queried across separate starts of Game
 * on one data folder. A test starts a Game on a new temporary folder, acts on it, then starts
 * another Game on the same folder to see what the first run left. Sql opens its own SQLite
 * connection on that folder's database file, so the assertions read what is on disk and not the
 * in-memory lists of DbManager.get. PlayerPrefs keeps the copied database version, and the
 * GameSettings row DatabaseVersion keeps the version the stored progress belongs to; each test
 * changes one of them to reach the copy or the reset path.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using GalnoDor;
using SQLite;
using UnityEngine;
using Xunit;

public class DatabaseTests
{
	/// <summary>Runs SQL on a start's working copy with a connection of its own.</summary>
	static T Sql<T>(string data, string sql)
	{
		// The connection is disposed before returning, so a check can run between starts or after
		// a Game is disposed without keeping the file open.
		using var db = new SQLiteConnection(Path.Combine(data, "GalnoDor.db"));
		// ExecuteScalar returns the first column of the first row; for the UPDATE below the result
		// is ignored and only the statement matters.
		return db.ExecuteScalar<T>(sql);
	}

	const string SC = "SELECT amount FROM Currency WHERE code = 'SC'";
	const string PlayedTime = "SELECT totalPlayedTime FROM UserSettings";

	[Fact]
	public void FirstStartPreparesTheDatabaseAndWhatARunSavesIsThereAtTheNextStart()
	{
		string data;
		using (var first = new Game())
		{
			data = first.Data;
			Assert.True(File.Exists(Path.Combine(data, "GalnoDor.db")));
			Assert.Equal("1", PlayerPrefs.GetString("currentDatabaseVersion"));
			var db = DbManager.get;
			// A first start loads 2 currencies, 4 cakes, 3 final toppings, 3 shelves and 10 ranks;
			// shelfs is an array, hence Length.
			Assert.Equal((2, 4, 3, 3, 10), (db.currencies.Count, db.cakes.Count, db.finalToppings.Count, db.shelfs.Length, db.ranks.Count));
			Assert.Equal("cake_vanilla", db.currentState.currentCake);
			Assert.Equal(1, db.userSettings.sessionNumber);

			// One toggle turns vibration off from its default, so the second start must read
			// false.
			first.Run("call SettingsPanel.AllowVibration");
			first.StackRun(.8f);
			first.Wait(10);
			// SC goes from 200 to 250. Each key T adds 40 experience, so three add 120; with what
			// the run earned, rank 1's 100 is passed and 30 remains at rank 2.
			first.Run("call CurrencyManager.AddCurrency SC 50", "key T", "key T", "key T");
			first.Quit();
			// quit stores the played time
			Assert.True(Sql<double>(data, PlayedTime) > 0);
			Assert.DoesNotContain("Exception:", first.Log);
		}

		// Read before the second start, so the last check shows the stored total grew over a
		// second session.
		double played = Sql<double>(data, PlayedTime);
		// Passing the folder keeps its working copy, so sessionNumber becomes 2 instead of
		// starting over.
		using var second = new Game(data: data);
		var again = DbManager.get;
		Assert.Equal(2, again.userSettings.sessionNumber);
		Assert.Equal(250, again.currencies.Single(c => c.code == "SC").amount);
		Assert.Equal((2, 30f), (again.currentState.currentRank, again.currentState.currentRankExp));
		Assert.Equal("ov_cake_vanilla", Assert.Single(again.exposedCakes).idName);
		Assert.False(again.userSettings.allowVibration);
		Assert.Contains("text SC: 250", second.Screen);
		Assert.Contains("text Rank: 2", second.Screen);
		Assert.DoesNotContain("Exception:", second.Log);
		second.Quit();
		Assert.True(Sql<double>(data, PlayedTime) > played);
	}

	[Fact]
	public void NewDatabaseVersionGivesAFreshCopyAndAnOlderStoredDatabaseVersionResetsTheProgress()
	{
		string data;
		using (var game = new Game())
		{
			data = game.Data;
			game.Run("call CurrencyManager.AddCurrency SC 50");
			// As after an update whose DbManager carries another version than the stored one.
			PlayerPrefs.SetString("currentDatabaseVersion", "0");
		}
		// The stored copy version "0" differs from "1", so this start copies the database afresh:
		// the 50 added before is gone and SC is 200 again.
		using (var game = new Game(data: data))
		{
			Assert.Equal(200, Sql<int>(data, SC));
			Assert.Equal("1", PlayerPrefs.GetString("currentDatabaseVersion"));
			game.Run("call CurrencyManager.AddCurrency SC 50");
		}
		Assert.Equal(250, Sql<int>(data, SC));

		// With the progress version at 4, the next start finds it older than the app, resets the
		// progress and writes 5.0 back.
		Sql<int>(data, "UPDATE GameSettings SET value = 4 WHERE idName = 'DatabaseVersion'");
		using (var game = new Game(data: data))
		{
			Assert.Contains("The DB is older than the app", game.Log);
			Assert.Equal(200, Sql<int>(data, SC));
			Assert.Equal(5.0, Sql<double>(data, "SELECT value FROM GameSettings WHERE idName = 'DatabaseVersion'"));
			Assert.Equal(1, Sql<int>(data, "SELECT sessionNumber FROM UserSettings"));
			Assert.Contains("text SC: 200\n", game.Screen);
			Assert.DoesNotContain("Exception:", game.Log);

			// A device whose locale writes decimals with a comma reads the same version.
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Application.version = "5.0";
			// Under de-DE a culture-sensitive parse of "5.0" treats the dot as a group separator;
			// the check must still match 5.0 with 5.0. The finally restores the culture for later
			// tests.
			try { Assert.False(DbManager.get.CheckDBNeedToBeUpdated()); }
			finally { CultureInfo.CurrentCulture = culture; }
		}
	}

	[Fact]
	public void WhereClausesDeletionAndLocalization()
	{
		// Without the wait into gameplay; only the database is used here.
		using var game = new Game(toGameplay: false);
		var db = DbManager.get;

		// Arguments come in pairs of condition and value, joined with AND; strings are quoted and
		// numbers written bare.
		string where = DbManagerBase.HashWhere("idName =", "cake_lemon", "id >", 2);
		Assert.Equal("idName = 'cake_lemon' AND id > 2", where);
		// cake_lemon has id 4, so id > 2 keeps exactly that one row.
		Assert.Equal(4, Assert.Single(db.GetTable<Cake>(where)).id);
		// A quote inside a value is doubled, so the query stays valid.
		Assert.Empty(db.GetTable<Cake>(DbManagerBase.HashWhere("idName =", "it's")));
		// A condition left without its value throws.
		Assert.Throws<BlissException>(() => DbManagerBase.HashWhere("idName =", "cake_lemon", "id >"));
		// An unknown column throws BlissException itself.
		Assert.Throws<BlissException>(() => db.GetTable<Cake>("nothing = 1"));

		// The emptied table can still be read and gives no rows.
		db.DeleteTable("Star");
		Assert.Empty(db.GetTable<Star>());

		Assert.Equal("Vanilla cake", db.Localize("CAKE_VANILLA"));
		// A missing key throws instead of falling back to the key.
		Assert.Throws<BlissException>(() => db.Localize("NO_SUCH_KEY"));
	}
}
