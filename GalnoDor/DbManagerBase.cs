/*
 * Abstract component beside a SimpleSQLManager that prepares the local database on first use and
 * reads tables as typed lists. The first read of sqlManager decides once per run whether to
 * recreate the persistent copy, by comparing a version string kept in PlayerPrefs with the
 * serialized version. Settings and texts are loaded through GetTable and cached, and HashWhere
 * builds WHERE text for it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;

namespace GalnoDor
{
	[RequireComponent(typeof(SimpleSQLManager))]
	public abstract class DbManagerBase : MonoBehaviour
	{
		#region DbManager

		private const string PROGRESSION_KEY = "progression";

		[SerializeField] string version;

		private const string DEFAULT_VERSION_PREFS_KEY = "0";
		private const string IS_ENCRYPTED_PREFS_KEY = "isDatabaseEncrypted";
		private const string VERSION_NUMBER_PREFS_KEY = "currentDatabaseVersion";

		private static bool databasePrepared = false;

		public static string persistentDbPath { get { return Application.persistentDataPath + "/" + GameFramework.dbManager.sqlManager.workingName; } }
		public static string projectDbName { get { return Application.dataPath + "/" + GameFramework.dbManager.sqlManager.databaseFile.name; } }
		public static string projectDbPath { get { return projectDbName + ".bytes"; } }

		protected DbManagerBase() { }

		SimpleSQLManager _sqlManager;

		public SimpleSQLManager sqlManager
		{
			get
			{
				if (_sqlManager == null)
					_sqlManager = GetComponent<SimpleSQLManager>();
				// Prepares the database once per run, before the first query; flagged first because
				// persistentDbPath reads this getter again.
				if (!databasePrepared)
				{
					databasePrepared = true;
					// With no stored value the default "0" is compared, so a first install
					// recreates the copy unless version is also "0"; a stored "2" against version
					// "3" recreates it too.
					if (PlayerPrefs.GetString(VERSION_NUMBER_PREFS_KEY, DEFAULT_VERSION_PREFS_KEY) != version)
					{
						CreateDatabase();
						PlayerPrefs.SetString(VERSION_NUMBER_PREFS_KEY, version);
					}
					else
						UpdateDatabase();
				}
				return _sqlManager;
			}
		}

		private void CreateDatabase()
		{
			// File.Delete does not throw when the file is absent, so a first install still reaches
			// Initialize.
			File.Delete(DbManagerBase.persistentDbPath);
			sqlManager.Initialize(shouldCopyDB: true);
		}

		private void UpdateDatabase()
		{
			sqlManager.Initialize(shouldCopyDB: false);
		}

		protected UserSettings _userSettings;

		public UserSettings userSettings
		{
			get
			{
				// Only the first row is used and then cached; an empty table makes the index
				// throw.
				if (_userSettings == null)
					_userSettings = GetTable<UserSettings>()[0];
				return _userSettings;
			}
		}

		private LocalizedText[] _texts;

		private LocalizedText[] texts
		{
			get
			{
				if (_texts == null)
					_texts = GetTable<LocalizedText>().ToArray();
				return _texts;
			}
		}

        /// <summary>
        /// Localize the specified localizedKey to the current system language.
        /// </summary>
        /// <returns>The localized text.</returns>
        /// <param name="localizedKey">Localized key.</param>
		public string Localize(string localizedKey)
		{
			var target = GetTextByKey(localizedKey);
			if (target == null)
				throw new BlissException("There is no " + typeof(LocalizedText).Name + " with the key " + localizedKey);
			
			// The column is chosen by name: language "English" gives shortLanguage "en", so the
			// value of the en property is returned.
			return (string)typeof(LocalizedText).GetProperty(userSettings.shortLanguage).GetValue(target, null);
		}

		private LocalizedText GetTextByKey(string key)
		{
			// With duplicate keys the first loaded row wins.
			for (int i = 0; i < texts.Length; i++)
			{
				if (texts[i].key == key)
				{
					return texts[i];
				}
			}
			return null;
		}
			
		public void DeleteTable(string name)
		{
			sqlManager.Execute("DELETE FROM " + name);
		}

		public List<T> GetTable<T>(string argsWhere = null) where T : DbTable, new()
		{
			// The class name is the table name: GetTable<LocalizedText>("key = 'A'") queries
			// SELECT * FROM LocalizedText WHERE key = 'A'.
			string query = "SELECT * FROM " + typeof(T).Name;
			if (!string.IsNullOrEmpty(argsWhere))
				query += " WHERE " + argsWhere;

			try { return sqlManager.Query<T>(query); }
			catch (Exception) { throw new BlissException("Query Error: " + query); }
		}

		public static string HashWhere(params object[] args)
		{
			string whereClause = string.Empty;

			if (args.Length % 2 != 0)
				throw new BlissException("HashWhere needs an even number of arguments");

			int i = 0;//counter
			// Each key carries its own operator and strings are quoted with inner quotes doubled,
			// so ("key =", "it's", "id >", 3) gives key = 'it''s' AND id > 3; the passed array is
			// rewritten in place, and at least one pair is required.
			if (args[1] is string)
				args[1] = "'" + ((string)args[1]).Replace("'", "''") + "'";
			whereClause = string.Format("{0} {1}", args[0], args[1]);
			i += 2;

			for (; i < args.Length - 1; i += 2)
			{
				whereClause += " AND ";
				if (args[i + 1] is string)
					args[i + 1] = "'" + ((string)args[i + 1]).Replace("'", "''") + "'";
				whereClause += string.Format("{0} {1}", args[i], args[i + 1]);
			}
			return whereClause;
		}

		#endregion
	}
}
