using UnityEngine;
using GalnoDor;

// Represent the exp you must have to get a certain rank
public class Rank : DbTable {
    public string name { get; set; }
	public int nextRankExp { get; set; }
}
