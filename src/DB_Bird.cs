/*
 * Row classes that SQLite4Unity3d maps to tables for birds, behaviours, the links between the two,
 * and the player's life list. Each property becomes a column of the same name.
 */
using SQLite4Unity3d;
using System;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI.Table;

[Serializable]
public class DB_Behaviour
{
	[PrimaryKey, AutoIncrement]
	public int ID_Behaviour { get; set; }
	public string DisplayName { get; set; }
	public string BehaviourClass { get; set; }
}

[Serializable]
public class DB_Bird
{
	[PrimaryKey]
	public string ID_Bird { get; set; }
	public string Bird_Rarity { get; set; }
	public string Bird_Class { get; set; }
	public int FieldGuideNo { get; set; }
}

[Serializable]
public class DB_BirdToBehaviour
{
	[PrimaryKey, AutoIncrement]
	public int ID_BirdToBehaviour { get; set; }
	public int FK_ID_Behaviour { get; set; }
	public string FK_ID_Bird { get; set; }
	/// <summary>
	/// DatabaseQueries compares this with 1, so it works as an integer flag where 1 means the
	/// behaviour is discovered.
	/// </summary>
	public int Discovered { get; set; }
}

[Serializable]
public class DB_Lifelist
{
	/// <summary>
	/// Keyed by bird ID, so the life list holds at most one row per bird.
	/// </summary>
	[PrimaryKey]
	public string FK_ID_Bird { get; set; }
	public string Date_Discovered { get; set; }
}
