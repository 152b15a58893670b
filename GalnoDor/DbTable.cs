/*
 * Base row with an auto-increment id key; Save updates the row and inserts it when the update
 * changes no row.
 */
using SimpleSQL;
using UnityEngine;

namespace GalnoDor
{
	public abstract class DbTable
	{
		#region Properties

		[PrimaryKey, AutoIncrement] public int id { get; set; }

		#endregion

		#region Public methods

		public void Save()
		{
			if (GameFramework.dbManager.sqlManager.UpdateTable(this) == 0)
				GameFramework.dbManager.sqlManager.Insert(this);
		}

		#endregion
	}
}
