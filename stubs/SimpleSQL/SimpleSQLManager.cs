// Replacement for SimpleSQL over sqlite-net-pcl: the database manager that works on a copy of the shipped database.
using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
	public class SimpleSQLManager : MonoBehaviour
	{
		public TextAsset databaseFile;
		public string workingName;

		SQLiteConnection connection;

		/// <summary>
		/// Copies databaseFile to persistentDataPath/workingName when asked or when no copy is there,
		/// then opens that copy.
		/// </summary>
		public void Initialize(bool shouldCopyDB)
		{
			if (connection != null)
				connection.Dispose();
			string path = Application.persistentDataPath + "/" + workingName;
			if (shouldCopyDB || !File.Exists(path))
				File.WriteAllBytes(path, databaseFile.bytes);
			connection = new SQLiteConnection(path);
		}

		public List<T> Query<T>(string sql) where T : new()
		{
			return connection.Query<T>(sql);
		}

		public void Execute(string sql)
		{
			connection.Execute(sql);
		}

		/// <summary>
		/// Writes every column of the row with obj's primary key; returns the rows changed.
		/// </summary>
		public int UpdateTable(object obj)
		{
			return connection.Update(obj);
		}

		public void Insert(object obj)
		{
			connection.Insert(obj);
		}

		public void Delete(object obj)
		{
			connection.Delete(obj);
		}

		void OnDestroy()
		{
			if (connection != null)
				connection.Dispose();
			connection = null;
		}
	}
}
