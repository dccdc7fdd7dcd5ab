using UnityEngine;

public class Interactive_Tutorial_OpenMenu : TutorialRuntimeController
{
    [SerializeField]
    MenuKey targetMenu;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        var allMenus = GameObject.FindObjectsByType<BirdseedMenu>(FindObjectsInactive.Include, FindObjectsSortMode.None);

        foreach (var menu in allMenus)
        {
            // Matches by MenuKey reference. Hidden menus are hooked too: the menu to open stays
            // hidden until the player opens it.
            if (menu.menuKey == targetMenu && menu.menuKey != null)
            {
                menu.GetComponent<MenuBase>().onShown.AddListener(CompletePlayerAction);
            }
        }
    }

    public override void OnStepEnded()
    {
        // Removes the listener before destroying, so showing the menu later cannot complete another step.
        foreach (var menu in GameObject.FindObjectsByType<MenuBase>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            menu.onShown.RemoveListener(CompletePlayerAction);
        Destroy(gameObject);
    }
}
