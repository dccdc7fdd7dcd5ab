using System.Collections;
using UnityEngine;

/// <summary>
/// responsible for populating the life list menu at runtime.
/// </summary>
public class Menu_LifeList : MenuBase
{

    [SerializeField]
    private Button_LifeList buttonPrefab;
    [SerializeField]
    private UIList m_list;

    [SerializeField]
    private View_BirdDefinition birdDisplayElement;
    [SerializeField]
    private View_Photo view_Photo;
    [SerializeField]
    private PhotoSearchOptions defaultDisplayPhoto;

    private Coroutine photoRoutine;

    void Start()
    {
        // Setup runs on every show, and HandleShow subscribes for live updates only while the menu
        // is visible.
        onShown.AddListener(Setup);
        onShown.AddListener(HandleShow);
        onHidden.AddListener(HandleHide);
    }

    public void HandleShow()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(Setup);
    }

    public void HandleHide()
    {
        // Must match the AddListener in HandleShow, or hidden menus keep rebuilding on inventory
        // changes.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.RemoveListener(Setup);
    }

    public void Setup()
    {
        // StartCoroutine cannot run on an inactive object, so inventory events that arrive while
        // hidden are ignored.
        if (!gameObject.activeSelf)
            return;

        StartCoroutine(PopulateListRoutine());
    }

    IEnumerator PopulateListRoutine()
    {
        var asyncTask = BirdManager.Instance.GetDiscoveredBirds();
        // Polls the task once per frame so the main thread is not blocked. A faulted task would
        // throw when Result is read.
        while (!asyncTask.IsCompleted)
        {
            yield return null;
        }

        m_list.PopulateList<BirdDefinition, Button_LifeList>(asyncTask.Result, buttonPrefab.gameObject, HandleBirdSelected);

        // Auto-selects the first bird so the detail panel is never left blank; with an empty list
        // the previous details remain.
        if (asyncTask.Result.Count > 0)
        {
            HandleBirdSelected(asyncTask.Result[0]);
        }

    }

    void HandleBirdSelected(BirdDefinition birdDefinition)
    {
        birdDisplayElement.UpdateVisuals(birdDefinition);
        // A load still running for an earlier bird is stopped, so it cannot show its photo last.
        if (photoRoutine != null)
            StopCoroutine(photoRoutine);
        photoRoutine = StartCoroutine(PhotoLoadRoutine(birdDefinition));
    }

    IEnumerator PhotoLoadRoutine(BirdDefinition birdDefinition)
    {
        var asyncTask = SaveManager.Instance.GetPhotosOfBird(birdDefinition, defaultDisplayPhoto);

        while (!asyncTask.IsCompleted)
        {
            yield return null;
        }

        PhotoData photoDataToDisplay = null;

        // Only the first matching photo is shown; the search options decide which photos are
        // included and in what order.
        if (asyncTask.Result.Count != 0)
        {
            photoDataToDisplay = asyncTask.Result[0];
        }

        // use the default photo (set in the journal, loaded in resources) if player has not taken picture of this species of bird or none are suitable
        if (photoDataToDisplay == null)
        {
            view_Photo.UpdateVisuals(UIDefaults.Instance.DefaultPhoto);
        }
        else
        {
            view_Photo.UpdateVisuals(photoDataToDisplay);
        }
    }
}
