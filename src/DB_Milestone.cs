/*
 * Row class for milestone progress, one row per milestone ID. DatabaseQueries.GetMilestonesByType
 * selects rows by MilestoneType.
 */
using SQLite4Unity3d;
using System;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI.Table;

[Serializable]
public class DB_Milestone
{
	[PrimaryKey]
	public string ID_Milestone { get; set; }
	public int CurrentProgress { get; set; }
	public int MilestoneType { get; set; }
	public string AdditionalData { get; set; }
	public int RewardObtained { get; set; }
	public string DateCreated { get; set; }
}
