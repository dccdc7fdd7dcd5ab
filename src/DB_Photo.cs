/*
 * Row classes for saved texture paths, photo records with per-bird score rows, sent postcards, the
 * rolled bird spawn pool and equipped skins. DB_PhotoData is the central record: DatabaseQueries
 * finds photos by main bird, by file path, by newest Date_Taken or by highest DisplayScore.
 */
using SQLite4Unity3d;
using System;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI.Table;

[Serializable]
public class DB_SavedTexrures
{
	[PrimaryKey, AutoIncrement]
	public int ID_SavedTexture { get; set; }
	public string Filepath { get; set; }
}

[Serializable]
public class DB_PhotoData
{
	[PrimaryKey, AutoIncrement]
	public int ID_PhotoData { get; set; }
	public string FK_ID_Item_Lens { get; set; }
	public string FK_ID_Item_Camera { get; set; }
	public string FK_ID_Item_PhotoBG { get; set; }
    public string FK_ID_Item_PhotoFilter { get; set; }
	public string FK_ID_Environment { get; set; }

	public string FK_ID_MainBirdID { get; set; }
	/// <summary>
	/// Score details are held as one JSON text column rather than as separate columns.
	/// </summary>
	public string Json_ScoreData { get; set; }

	public float DistanceMultiplier { get; set; }
	public int DisplayScore { get; set; }
	public int BirdsNumber { get; set; }
	public int DisplayStars { get; set; }
	public int DisplayRarity { get; set; }
	public string Filepath { get; set; }
	/// <summary>
	/// Stored as text, and the newest-photo queries sort on it as a string, so its format must sort
	/// in date order.
	/// </summary>
	public string Date_Taken { get; set; }

	public int DisplayIndex { get; set; }

	public int Width { get; set; }
	public int Height { get; set; }


}

public class DB_PhotoScore
{
	[PrimaryKey, AutoIncrement]
	public int ID_PhotoScore { get; set; }
	public string FK_ID_PhotoData { get; set; }
	public string FK_ID_Bird { get; set; }
	public int Distance_Center { get; set; }
	public int Distance_Camera { get; set; }
	public int Rotation_Camera { get; set; }
	public string Behaviour { get; set; }
}

public class DB_Postcard
{
	[PrimaryKey, AutoIncrement]
	public int ID_Postcard { get; set; }

	public string UserID { get; set; }

	public string Date_Sent { get; set; }
	public string DisplayScore { get; set; }
	public string DisplayStars { get; set; }
	public string DisplayedRarity { get; set; }
    public string FK_ID_SaveFile { get; set; }
}

public class DB_BirdPool
{
    [PrimaryKey, AutoIncrement]
    public int ID_BirdEntry { get; set; }
	public string FK_ID_BirdID { get; set; }
	public int Bird_SpawnProb { get; set; }
	/// <summary>
	/// GetBirdPoolCreationDate reads a single unordered row to get this date, so it only gives the
	/// roll date when the rows share it.
	/// </summary>
	public string DateRolled { get; set; }
}

public class DB_EquipedSkins
{
	/// <summary>
	/// Keyed by item, so each item has at most one target skin. DatabaseConnection.InsertAsync
	/// replaces the existing row instead of adding a second one.
	/// </summary>
	[PrimaryKey]
	public string ID_Item { get; set; }
	public string ID_TargetSkin { get; set; }
}
