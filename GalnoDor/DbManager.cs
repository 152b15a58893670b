/*
 * Loads the game's database tables into cached lists through the inherited GetTable and serves
 * them from a manager found in the scene. Each table is read on first access or all at once by
 * PreloadTables. Callers share the same cached objects, so a row edited and saved by one caller is
 * what every other holder of the list sees. On Awake the tables are preloaded and the stored
 * DatabaseVersion setting is compared with the app version. An older database is deleted and
 * rebuilt, and then scene 0 is loaded again.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine.SceneManagement;
using GalnoDor;
using System.IO;

/// <summary> This is a basic example on how to use the SimpleSQL asset and inherit the base DbManagerBase class </summary>
namespace GalnoDor {
	public class DbManager : DbManagerBase {
		#region Singleton
		private static DbManager _singleton = null;
		/// <summary>
		/// The instance is looked up lazily with FindObjectOfType. Unity's object test also treats
		/// a destroyed instance as missing, so the lookup runs again after the old manager is
		/// destroyed. The result is null when no DbManager is in the scene.
		/// </summary>
		public static DbManager get {
			get {
				if(!_singleton) {
					_singleton = FindObjectOfType<DbManager>();
				}
				return _singleton;
			}
		}
		#endregion
		
		#region Your Custom DB Methods/Accessors
		//-----------------------------------------------------------------------
		// Your own custom DB methods and accessors, change these as you see fit
		//-----------------------------------------------------------------------
		private Shelf[] _shelfs;
		public Shelf[] shelfs 
		{ 
			get { 
				if (_shelfs == null) 
				{
					_shelfs = base.GetTable<Shelf>().ToArray (); 
				} 
				return _shelfs; 
			} 
		}

		/// <summary>
		/// Returns the first shelf in table order whose maxPrice is at least the price, or the last
		/// shelf when the price is above them all. With maxPrice 10, 50 and 100, a price of 30
		/// gives the second shelf and 200 gives the third. At least one shelf row is required.
		/// </summary>
		public Shelf GetShelfByFinalPrice (float price){
			for (int i = 0; i < shelfs.Length; i++) {
				if (price <= shelfs [i].maxPrice) {
					return shelfs [i];
				}
			}
			return shelfs [shelfs.Length - 1];
		}

		private List<ExposedCake> _exposedCakes;
		public List<ExposedCake> exposedCakes { get { if (_exposedCakes == null) { _exposedCakes = base.GetTable<ExposedCake>(); } return _exposedCakes; } }

		private List<Currency> _currencies;
		public List<Currency> currencies { get { if (_currencies == null) { _currencies = base.GetTable<Currency>(); } return _currencies; } }

		private CurrentState _currentState;
		/// <summary>
		/// The CurrentState table is used as a single row: only element 0 is read.
		/// </summary>
		public CurrentState currentState { get { if (_currentState == null) { _currentState = base.GetTable<CurrentState>()[0]; } return _currentState; } }

		/// <summary>
		/// Re-reading the row makes the cache match values just saved, as after a rank change.
		/// </summary>
		public void RefreshCurrentState () {
			_currentState = base.GetTable<CurrentState>()[0];
		}

		private List<GameSettings> _gameSettings;
		/// <summary>
		/// The first load of the settings also increments the session counter in userSettings, so
		/// each reset of this cache counts one session.
		/// </summary>
		public List<GameSettings> gameSettings { get { if (_gameSettings == null) { _gameSettings = base.GetTable<GameSettings>(); userSettings.sessionNumber++; } return _gameSettings; } }

		private List<Cake> _cakes;
		public List<Cake> cakes { get { if (_cakes == null) { _cakes = base.GetTable<Cake>(); } return _cakes; } }

		private List<Star> _stars;
		public List<Star> stars { get { if (_stars == null) { _stars = base.GetTable<Star>(); } return _stars; } }

		/// <summary>
		/// Matches the idName stored in the current state. First throws if no cake has that name,
		/// and GetCurrentTopping behaves the same way for toppings.
		/// </summary>
		public Cake GetCurrentCake () {
			return cakes.First (x => x.idName.Equals (currentState.currentCake));
		}

		public FinalTopping GetCurrentTopping () {
			return finalToppings.First (x => x.idName.Equals ( currentState.currentFinalTopping ));
		}

		private List<FinalTopping> _finalToppings;
		public List<FinalTopping> finalToppings { get { if (_finalToppings == null) { _finalToppings = base.GetTable<FinalTopping>(); } return _finalToppings; } }

		public ExposedCake lastExposedCake;

		private List<Rank> _ranks;
		public List<Rank> ranks { get { if (_ranks == null) { _ranks = base.GetTable<Rank>(); } return _ranks; } }

		/// <summary>
		/// currentRank is 1-based and the list is 0-based, so rank 3 reads ranks[2].
		/// </summary>
		public Rank GetCurrentRank (){
			return ranks[currentState.currentRank-1];
		}

		private void Awake () {
			PreloadTables ();
			CheckDBNeedToBeUpdated ();
		}

		private void Start () {
			GameAnalytics.Initialize ();
		}

		/// <summary>
		/// The app version is parsed with the invariant culture, so "1.5" reads the same on every
		/// locale. With app version 1.5 and a stored 1.4 the database is rebuilt and the method
		/// returns true. An equal or newer stored version returns false.
		/// </summary>
		public bool CheckDBNeedToBeUpdated() {
			float fileVersion = gameSettings.Find (x => x.idName.Equals("DatabaseVersion")).value;

			if (float.Parse (Application.version, System.Globalization.CultureInfo.InvariantCulture) > fileVersion) {
				print ("The DB is older than the app, lets do some compatibility tweaks!");
				UpdateDB ();
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Discards all player progress and reads the tables again. Stamps the app version so the
		/// check stops firing, then reloads scene 0.
		/// </summary>
		public void UpdateDB() {
			// The persistent file is removed before the SQL manager is initialised again, so
			// nothing from the old file is kept. PreloadTables then refills every cache.
			File.Delete(DbManagerBase.persistentDbPath);
			base.sqlManager.Initialize(true);
			PreloadTables ();

			var databaseVersion = gameSettings.Find (x => x.idName.Equals("DatabaseVersion"));
			// Saving the app version here makes the next Awake comparison equal, so the rebuild
			// does not run again.
			databaseVersion.value = float.Parse (Application.version, System.Globalization.CultureInfo.InvariantCulture);
			databaseVersion.Save ();
			SceneManager.LoadScene (0);
		}

		public void PreloadTables () {
			_currencies = base.GetTable<Currency>();
			_currentState = base.GetTable<CurrentState>()[0];
			_cakes = base.GetTable<Cake>();
			_exposedCakes = base.GetTable<ExposedCake>();
			// Read again through gameSettings, which counts the session in the current user settings.
			_gameSettings = null; _userSettings = null;
			_finalToppings = base.GetTable<FinalTopping>();
			// This is the first gameSettings access after the reset, so it reloads the settings
			// and bumps the session counter. A UserSettings row is read directly only when
			// DatabaseVersion is above 4.
			if (gameSettings.Find (x => x.idName.Equals("DatabaseVersion")).value > 4f) {
				_userSettings = base.GetTable<UserSettings>()[0];
			}
			_shelfs = base.GetTable<Shelf>().ToArray();
			_ranks = base.GetTable<Rank>();
		}

		/// <summary>
		/// Returns at once unless the PlayFab manager reports a login. Otherwise it packs a
		/// readable progress summary into one string under a single key and sends it with SaveData.
		/// </summary>
		public void SaveStatisticsToPlayFab (float averageFPS = 0) {
			if (!GameFramework.playFabManager.isLoggedIn) {
				return;
			}

			var dict = new Dictionary<string, string> ();

			// Played time is stored in seconds; dividing by 3600 and rounding to two places turns
			// 5400 into 1.5 hours.
			string data = "> Soft Currency: " + CurrencyManager.get.GetCurrency ("SC").ToString () +
				" \n> Hard Currency: " + CurrencyManager.get.GetCurrency ("HC").ToString () +
				" \n> Rank: " + GetCurrentRank().id +
				" \n> Total Sessions: " + userSettings.sessionNumber +
				" \n> Total Games: " + userSettings.partidaNumber +
				" \n> Exposed Cakes: " + exposedCakes.Count.ToString () +
				" \n> Current Income: " + exposedCakes.Sum (x => x.incomePerHour) +
				" \n> Purchased Cakes: " + cakes.Count (x => x.purchased).ToString () +
				" \n> Played Time: " + userSettings.totalPlayedTime + " seconds or " + Math.Round(userSettings.totalPlayedTime / 60f / 60f, 2) + " hours" +
				" \n> Fx Muted: " + userSettings.fxMuted +
				" \n> Music Muted: " + userSettings.musicMuted +
				" \n> Vibration: " + userSettings.allowVibration;

			dict.Add ("Progresion Info", data);

			GameFramework.playFabManager.SaveData (dict);
		}
		#endregion

	}
}
