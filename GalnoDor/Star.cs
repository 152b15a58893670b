/*
 * One star configuration row, loaded once and cached as a list by DbManager.
 */
using UnityEngine;
using GalnoDor;

// Represents the star configuration
public class Star : DbTable {
	public int id { get; set; }
	public int rank { get; set; }
	public int star1Height { get; set; }
	public int star2Height { get; set; }
	public int star3Height { get; set; }
}
