using UnityEngine;

public class Interactive_Tutorial_OpenMenu : TutorialRuntimeController
{
    [SerializeReference]
    MenuKey targetMenu;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        var allMenus = GameObject.FindObjectsByType<BirdseedMenu>(FindObjectsSortMode.None);

        foreach (var menu in allMenus)
        {
            // Matches by MenuKey reference. FindObjectsByType skips inactive objects, so menus
            // that are hidden at this moment are not hooked.
            if (menu.menuKey == targetMenu && menu.menuKey != null)
            {
                menu.GetComponent<MenuBase>().onShown.AddListener(CompletePlayerAction);
            }
        }
    }
}
