using UnityEngine;
using GalnoDor;

// Represents Finaltoppings for the cakes. Displayed on the corresponding panel in ui
public class FinalTopping : DbTable {
	public string idName { get; set; }
	public string showName { get; set; }
	public int currentLevel { get; set; }
	public string prices { get; set; }
	public string popularity { get; set; }
	public int minRankToUnlock { get; set; }
	public bool purchased { get; set; }
}
