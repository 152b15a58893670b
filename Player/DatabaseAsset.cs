using System.IO;
using SQLite;
using SQLitePCL;
using UnityEngine;

/// <summary>
/// The host's import of the game database: runs the SQL script into a fresh SQLite file and hands it
/// over as the TextAsset that SimpleSQL copies.
/// </summary>
public static class DatabaseAsset
{
	public static TextAsset Import(string sqlFile, string dataPath)
	{
		string path = Path.Combine(dataPath, "GalnoDor.bytes");
		File.Delete(path);
		using (var db = new SQLiteConnection(path))
		{
			if (raw.sqlite3_exec(db.Handle, File.ReadAllText(sqlFile), out string error) != raw.SQLITE_OK)
				throw new InvalidDataException(sqlFile + ": " + error);
		}
		var asset = new TextAsset(File.ReadAllBytes(path));
		asset.name = "GalnoDor";
		return asset;
	}
}
