using UnityEngine;
using GalnoDor;

// Represent the exp you must have to get a certain rank
public class Rank : GalnoDor.DbTable {
    public string name { get; set; }
	public int nextRankExp { get; set; }
}
