/*
 * Asset that lists Milestone objects and keeps a serialized ID-to-milestone dictionary mirrored
 * from that list, which GetMilestoneWithID reads. OnValidate and AddMilestone refresh the mirror
 * through ValidateIDs.
 */
using System.Collections.Generic;
using UnityEngine;
using AYellowpaper.SerializedCollections;

[CreateAssetMenu(fileName = "MilestoneCatalogue", menuName = "Scriptable Objects/MilestoneCatalogue")]
public class MilestoneCatalogue : ScriptableObject
{
    public List<Milestone> MilestoneList = new List<Milestone>();

    [Space] [SerializeField]
    private SerializedDictionary<string, Milestone> milestonesByID = new SerializedDictionary<string, Milestone>();

    /// <summary>
    /// Only the dictionary is consulted, so a listed milestone that has not yet been mirrored is
    /// reported missing; a miss logs and returns null.
    /// </summary>
    public Milestone GetMilestoneWithID(string ID)
    {
        if (milestonesByID.ContainsKey(ID))
        {
            return milestonesByID[ID];
        }

        Debug.Log($"[{GetType()}] Couldn't find milestone with ID {ID}", this);
        return null;
    }

    private void OnValidate()
    {
        ValidateIDs();
    }
    
    private void ValidateIDs()
    {
        // If the list has shrunk below the map's size, the map is fully rebuilt. Otherwise entries
        // are only added, so for a duplicate ID the first milestone in list order keeps the key.
        if(MilestoneList.Count < milestonesByID.Count) milestonesByID.Clear();
        
        foreach (var milestone in MilestoneList)
        {
            if(milestone != null && !milestonesByID.ContainsKey(milestone.ID_Milestone))
                milestonesByID.Add(milestone.ID_Milestone, milestone);
        }
    }

    public void AddMilestone(Milestone m)
    {
        if (!MilestoneList.Contains(m))
        {
            MilestoneList.Add(m);
            ValidateIDs();
        }
    }

    public void Initialize()
    {
        foreach (var milestone in MilestoneList)
        {
            AddMilestone(milestone);
        }
    }
}
