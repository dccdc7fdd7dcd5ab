/*
 * Shows one milestone as a list row: its description, progress as "n/needed", a fill bar animated
 * with DOTween, a completed marker, and the bottle cap reward for its difficulty. SetData stores
 * the milestone and redraws it. While the row is enabled, it also redraws on each milestone
 * progress update from the local player's callbacks. Progress comes from an async task, which a
 * coroutine checks once per frame before it writes the progress fields.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonDailyMilestone : MonoBehaviour, IUIListElement<Milestone>
{
    [SerializeField] private TMP_Text _description;
    [SerializeField] private Milestone milestone;
    [SerializeField] private Image m_progressImage;
    [SerializeField] private GameObject _completedSignifier;
    [SerializeField] private TMP_Text _progressText;
    [SerializeField] private Image _rewardImage;
    [SerializeField] private TMP_Text _rewardQty;

    public void SetData(Milestone data, System.Action<Milestone> callback = null)
    {
        this.milestone = data;
        UpdateVisuals();
    }

    public void ClearData()
    {
        
    }

    private void OnEnable()
    {
        // Assumes the player data manager and a local player exist whenever the row is enabled.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.AddListener(UpdateVisuals);
    }

    private void OnDisable()
    {
        if (PlayerDataManager.Instance.GetLocalPlayer())
        {
            PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.RemoveListener(UpdateVisuals);
        }
    }

    public void UpdateVisuals()
    {
        // A coroutine cannot start on an inactive object, so redraws requested while the row is
        // disabled are dropped, and OnEnable does not redraw.
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (!milestone)
        {
            _description.SetText("No milestone set");
            return;
        }
        
        _description?.SetText(milestone.GetDescription());

        // Each call starts a new routine, and several routines in flight each write their results
        // when their own task finishes.
        StartCoroutine(SetVisualsRoutine());
    }

    private IEnumerator SetVisualsRoutine()
    {
        Task<int> progressTask = MilestoneManager.Instance.GetProgressForMilestone(milestone);

        while (progressTask.IsCompleted == false)
        {
            yield return null;
        }
        
        int progress = progressTask.Result;

        _progressText?.SetText($"{progress}/{milestone.ProgressNeeded}");

        // Example: 3 of 5 gives 0.6. A count of 5 or more gives 1 or above, which turns the
        // completed marker on.
        float fillAmount = (float)progress / milestone.ProgressNeeded;
        
        m_progressImage.DOFillAmount(fillAmount, UIDefaults.Instance.DefaultAnimationTransitionTime);

        _completedSignifier?.SetActive(fillAmount >= 1);
        _rewardQty?.SetText($"{ScoreManager.Instance.GetRewardBottlecapsFor(milestone.MissionDifficulty)}");
    }
}
