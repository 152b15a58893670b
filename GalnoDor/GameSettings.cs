using UnityEngine;
using GalnoDor;

// Represents a setting in the game that is no specific to the user
public class GameSettings : DbTable {
	public string idName { get; set; }
	public float value { get; set; }
}
