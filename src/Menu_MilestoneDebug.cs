/*
 * Lists every milestone in the player's progression pool as debug buttons, rebuilding the list on
 * each milestone progress update while this object is active.
 */
using UnityEngine;

public class Menu_MilestoneDebug : MonoBehaviour
{
    [SerializeField]
    private Button_MilestoneDebug buttonPrefab;
    [SerializeField]
    private UIList m_list_milestones;

    MilestoneManager milestoneManager;

    void Awake()
    {
        // The first MilestoneManager in the scene is found once here; Setup depends on it.
        milestoneManager = FindFirstObjectByType<MilestoneManager>();
    }

    void Start()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.AddListener(Setup);
    }

    public void Setup()
    {
        // An inactive object skips the rebuild, and nothing in this class refreshes the list when
        // it is enabled later.
        if (!gameObject.activeSelf)
            return;

        m_list_milestones.PopulateList<Milestone, Button_MilestoneDebug>(milestoneManager.PlayerProgressionPool.MilestoneList, buttonPrefab.gameObject, null);
    }


}
