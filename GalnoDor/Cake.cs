/*
 * One cake row of the database, loaded once and cached as a list by DbManager.
 */
using UnityEngine;
using GalnoDor;

// Represents the Cakes you can buy and exhibit
public class Cake : DbTable {
	/// <summary>
	/// DbManager finds the current cake by matching this against the saved state.
	/// </summary>
	public string idName { get; set; }
	public string showName { get; set; }
	public string prices { get; set; }
	public string popularity { get; set; }
	public string caducity { get; set; }
	public int currentLevel { get; set; }
	public bool purchased { get; set; }
	public int minRankToUnlock { get; set; }
	public string iconName { get; set; }
}
