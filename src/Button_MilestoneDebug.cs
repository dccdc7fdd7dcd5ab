/*
 * Debug list row that shows a milestone's progress and, when pressed, sets that progress to the
 * amount the milestone needs. A coroutine reads progress from an async task, checking it once per
 * frame, and keeps the button clickable only while progress is below the target. With no milestone
 * set, the row shows "??/??" and disables the button.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Button_MilestoneDebug : MonoBehaviour, IUIListElement<Milestone>
{
    [SerializeField] private TMP_Text description;
    [SerializeField] private TMP_Text progress;
    private Milestone target;
    [SerializeField] private Button button;

    private void Reset()
    {
        // Reset runs only when the component is added or reset in the editor; Awake then wires the
        // button if one was found.
        button = GetComponentInChildren<Button>();
    }

    private void Awake()
    {
        if (button)
        {
            button.onClick.AddListener(HandlePress);
        }
    }

    public void ClearData()
    {
    }

    public void SetData(Milestone data, Action<Milestone> callback = null)
    {
        target = data;
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        if (target)
        {
            StartCoroutine(UpdateVisualsRoutine());
            return;
        }
        
        progress.SetText($"??/??");
        button.interactable = false;
    }

    private IEnumerator UpdateVisualsRoutine()
    {
        Task<int> progressTask = MilestoneManager.Instance.GetProgressForMilestone(target);

        while (progressTask.IsCompleted == false)
        {
            yield return null;
        }

        int progressData = progressTask.Result;

        // Example: with 2 of 5 the button stays clickable; with 5 of 5 it is disabled, so a
        // finished milestone cannot be pressed again.
        button.interactable = progressData < target.ProgressNeeded;

        description.SetText(target.GetDescription());
        progress.SetText($"{progressData}/{target.ProgressNeeded}");
    }

    public void HandlePress()
    {
        if (target)
        {
            MilestoneManager.Instance.SetProgressForMilestone(target, target.ProgressNeeded, MilestoneType.Progression);
            
            // Redraws after setting progress so that the text and the button state are refreshed.
            UpdateVisuals();
        }
    }
}
