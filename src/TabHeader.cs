using UnityEngine;
using UnityEngine.Events;

public class TabHeader : MonoBehaviour
{
    public UnityEvent<bool> OnSetLocked;
    public UnityEvent<bool> OnSetSelected;

    public void SetUnlocked(bool unlocked)
    {
        OnSetLocked.Invoke(unlocked);
    }

    public void SetSelected(bool selected)
    {
        OnSetSelected.Invoke(selected);
    }
}
