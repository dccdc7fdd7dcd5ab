using UnityEngine;
using UnityEngine.Events;

public class TabHeader : MonoBehaviour
{
    public UnityEvent<bool> OnSetLocked;
    public UnityEvent<bool> OnSetSelected;
    private bool isSelected;

    // An unlock resets the tab's look; the selected tab keeps its selected look.
    public void SetUnlocked(bool unlocked)
    {
        OnSetLocked.Invoke(unlocked);
        if (isSelected) OnSetSelected.Invoke(true);
    }

    public void SetSelected(bool selected)
    {
        isSelected = selected;
        OnSetSelected.Invoke(selected);
    }
}
