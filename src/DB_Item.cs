/*
 * Row classes for the item catalogue, item types and the player's inventory, stored as SQLite
 * tables through SQLite4Unity3d.
 */
using SQLite4Unity3d;
using System;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI.Table;

[Serializable]
public class DB_ItemType
{
	[PrimaryKey, AutoIncrement]
	public int ID_ItemType { get; set; }
	public string ItemTypeValue { get; set; }
}

[Serializable]
public class DB_Item
{
	[PrimaryKey]
	public string ID_Item { get; set; }

	public string FK_ID_ItemType { get; set; }
	public bool IsConsumable { get; set; }
	public bool IsCosmetic { get; set; }
	public int ItemLevel { get; set; }
	public int ItemClass { get; set; }

}

[Serializable]
public class DB_ItemInventory
{
	/// <summary>
	/// Keyed by item ID, so each item has one inventory row, and Item_Quantity counts its copies.
	/// </summary>
	[PrimaryKey]
	public string FK_ID_Item { get; set; }
	public int Item_Quantity { get; set; }
	/// <summary>
	/// DatabaseQueries filters on this value, and GetHighestInventoryLevel matches status 1.
	/// </summary>
	public int Item_Status { get; set; }

}
