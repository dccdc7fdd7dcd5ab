/*
 * Row class for the player profile, with an auto-incremented ID and a PlatformID that
 * GetUserByPlatformId uses to find the row.
 */
using SQLite4Unity3d;
using System;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI.Table;

[Serializable]
public class DB_User
{
	[PrimaryKey, AutoIncrement]
	public int ID_User { get; set; }

	public string PlatformID { get; set; }
	public string DisplayName { get; set; }

	public string Date_Started { get; set; }
	public string Date_LastLogin { get; set; }

	public int EquipmentLevel { get; set; }
	public int SoftCurrency { get; set; }
	public int HardCurrency { get; set; }
	public int LifeListEntries { get; set; }

    /// <summary>
    /// Space-separated dump of every column for logging, with a trailing space. Null strings print
    /// as empty.
    /// </summary>
    public override string ToString()
    {
        return $"{ID_User} {PlatformID} {DisplayName} {Date_Started} {Date_LastLogin} {EquipmentLevel} {SoftCurrency} {HardCurrency} {LifeListEntries} ";
    }
 }
