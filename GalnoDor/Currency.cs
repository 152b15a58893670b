using UnityEngine;
using GalnoDor;

// Represents the Currency you have
public class Currency : DbTable {
	public string code { get; set; }
	public int amount { get; set; }
}
