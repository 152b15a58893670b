/*
 * A stored row for a cake placed on a shelf: its shelf and column, income and capacity,
 * durability, expiry and last harvest times, level and stars.
 */
using UnityEngine;
using System;
using GalnoDor;

public class ExposedCake : DbTable {
	public string idName { get; set; }
	public int currentShelf { get; set; }
	public int currentColumn { get; set; }
	public float incomePerHour { get; set; }
	public float maxCapacity { get; set; }
	public float durability { get; set; }
	public DateTime caducityDate { get; set; }
	public DateTime lastHarvest { get; set; }
	public int currentLevel { get; set; }
	public int stars { get; set; }
}
