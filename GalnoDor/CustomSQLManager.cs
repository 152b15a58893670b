/*
 * Subclass of the SimpleSQL manager that only declares an empty Awake.
 */
using UnityEngine;
using SimpleSQL;

namespace GalnoDor
{
	public class CustomSQLManager : SimpleSQLManager
	{
		#region MonoBehaviour callbacks

		void Awake()
		{
		}

		#endregion
	}
}
