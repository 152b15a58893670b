using UnityEngine;
using GalnoDor;

// Represent the current state of the player. Used as a singleton class
public class CurrentState : DbTable {
	public string currentCake { get; set; }
	public string currentFinalTopping { get; set; }
	public float currentRankExp { get; set; }
	public float totalExp { get; set; }
	public int currentRank { get; set; }
}
