/*
 * Gates opening the journal on ownership of JournalKey, and shows, hides or locks each tab
 * according to what the local player owns or may see. Start subscribes EvaluateUnlocks to
 * inventory and milestone changes, so tab state follows the player's data. HandleOpenInput runs
 * the same evaluation again and then toggles the journal's own GameObject through SetJournalOpen,
 * which raises the open or close event. The canOpen flag is shared by EvaluateUnlocks and
 * HandleOpenInput.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AYellowpaper.SerializedCollections;

public class Menu_Journal : MonoBehaviour
{

    [SerializeField]
    private TabGroup tabGroup;

    [SerializeField]
    private SerializedDictionary<MenuKey, TabHeader> keysToTabs = new SerializedDictionary<MenuKey, TabHeader>();

    [SerializeField]
    private MenuKey JournalKey;

    [SerializeField]
    private bool canOpen;
    [SerializeField]
    private bool hasBeenInitialized;

    public UnityEvent OnJournalOpen;
    public UnityEvent OnJournalClose;

    void Start()
    {
        // These subscriptions assume PlayerDataManager and its local player already exist at
        // Start; EvaluateUnlocks checks for that, but these lines do not.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(EvaluateUnlocks);
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestoneProgressUpdate.AddListener(EvaluateUnlocks);
    }

    public void HandleOpenInput()
    {
        // re-evaluate unlocks when player inputs journal key
        EvaluateUnlocks();
        // Read after evaluation so the toggle uses the current state: an active journal closes and
        // an inactive one opens.
        bool wasActive = gameObject.activeSelf;

        if (canOpen)
        {
            SetJournalOpen(wasActive == false);
            return;
        }

        // Reached only while canOpen is still false; this path queries ownership without the null
        // check on JournalKey that EvaluateUnlocks uses.
        canOpen = PlayerDataManager.Instance.GetLocalPlayer().DoesPlayerOwnItem(JournalKey);
        Debug.Log($"[{GetType()}] Player owns {JournalKey}", this);
        if (canOpen)
        {
            SetJournalOpen(gameObject.activeSelf == false);
        }
    }

    public void SetJournalOpen(bool value)
    {
        // The active state changes before the event fires, so listeners see the journal already
        // shown or hidden.
        gameObject.SetActive(value);
        if (value)
        {
            OnJournalOpen.Invoke();
        }
        else
        {
            OnJournalClose.Invoke();
        }
    }

    public void SetTabSelected(int selectedTab)
    {
        tabGroup.Select(selectedTab);
    }

    public void EvaluateUnlocks()
    {
        Debug.Log($"[{GetType()}] Evaluating unlocks", this);

        PlayerDataManager dataManager = PlayerDataManager.Instance;
        // The local player is only requested when the manager exists, so a missing singleton
        // cannot throw here.
        PlayerInventory playerInventory = dataManager != null ? dataManager.GetLocalPlayer() : null;

        if (dataManager == null || playerInventory == null)
        {
            Debug.LogWarning($"{GetType()} EvaluateUnlocks called before PlayerDataManager/LocalPlayer was ready.", this);
            return;
        }

        // With no JournalKey assigned, canOpen keeps its previous or serialized value.
        if (JournalKey != null)
            canOpen = playerInventory.DoesPlayerOwnItem(JournalKey);

        // Counts entries only so error messages can report the position of a broken entry.
        int i = 0;

        foreach (var tabDefinition in keysToTabs)
        {
            MenuKey key = tabDefinition.Key;
            TabHeader tab = tabDefinition.Value;

            if (key == null)
            {
                Debug.LogError($"{GetType()} keysToTabs entry {i} has a NULL MenuKey. Likely a deleted/replaced asset.", this);
                i++;
                continue;
            }

            if (tab == null)
            {
                Debug.LogError($"{GetType()} keysToTabs entry for MenuKey '{key.name}' has a NULL TabHeader (missing ref in inspector?).", this);
                i++;
                continue;
            }

            // Each tab ends in one of three states: owned means unlocked and visible, seen but not
            // owned means shown locked, neither means hidden. For example, owns false and can see
            // true gives SetUnlocked(false) with the tab active.
            bool ownsTab = playerInventory.DoesPlayerOwnItemByID(key.itemID);
            bool canTabBeDisplayed = playerInventory.CanPlayerSeeByID(key.itemID);

            tab.SetUnlocked(ownsTab);
            tab.gameObject.SetActive(ownsTab || canTabBeDisplayed);

            i++;
        }

        // Set only when the readiness check passed; the early return leaves it unchanged.
        hasBeenInitialized = true;
    }
}
