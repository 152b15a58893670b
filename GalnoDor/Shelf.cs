using UnityEngine;
using GalnoDor;

// Represents the number of shelf and his rules
public class Shelf : DbTable {
	public int id { get; set; }
	public float bonus { get; set; }
	public float maxPrice { get; set; }
}
