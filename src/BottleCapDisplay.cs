/*
 * Keeps a text label in step with the local player's bottle cap count by listening to the
 * bottle-caps-updated callback from Start until OnDestroy. The label reference is taken from this
 * GameObject in the editor (OnValidate, Reset), and again in Awake if it is still empty.
 */
using TMPro;
using UnityEngine;

public class BottleCapDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    private void OnValidate()
    {
        GetReferences();
    }

    private void Reset()
    {
        GetReferences();
    }

    private void Awake()
    {
        if (!text)
        {
            GetReferences();
        }
    }

    private void GetReferences()
    {
        text = GetComponent<TMP_Text>();
    }

    private void Start()
    {
        if (PlayerDataManager.Instance)
        {
            // The listener is added only if the player data manager exists at Start, and the label
            // stays unchanged until the first update arrives.
            PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnBottleCapsUpdated.AddListener(HandleBottleCapsUpdated);
        }
    }

    private void OnDestroy()
    {
        if (PlayerDataManager.Instance)
        {
            PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnBottleCapsUpdated.RemoveListener(HandleBottleCapsUpdated);
        }
    }

    private void HandleBottleCapsUpdated(int prev, int current)
    {
        // Updates that arrive while this object is inactive are skipped, so the label can show an
        // old count when it is shown again.
        if (gameObject.activeSelf)
        {
            text.text = $"{current}";
        }
    }
}
