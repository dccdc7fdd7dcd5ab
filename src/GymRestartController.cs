/*
 * Gives a dev scene a reload hotkey, an on-screen panel, and a method that restarts demo slots
 * without reloading. The hotkey and the panel button both reload the active scene. The panel's
 * toggle sets hardRestart, which RestartAllDemos reads to decide whether each slot is stopped
 * before it is started again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GymRestartController : MonoBehaviour
{
    [Tooltip("Optional: hotkey to fully reload the scene (more brute-force).")]
    public KeyCode reloadSceneKey = KeyCode.R;

    [Header("On-screen UI")]
    public bool showGui = true;
    public Rect guiRect = new Rect(15, 15, 220, 140);

    [Tooltip("If true, also calls StopDemo() before StartDemo() to force a full respawn.")]
    public bool hardRestart = true;

    [Header("Restart Options")]
    [Tooltip("If set, only demo slots under this root will be restarted. If null, restarts all in the scene.")]
    public Transform demoRoot;

    void Update()
    {
        if (Input.GetKeyDown(reloadSceneKey))
        {
            ReloadScene();
        }
    }

    void OnGUI()
    {
        if (!showGui) return;

        GUILayout.BeginArea(guiRect, GUI.skin.box);
        GUILayout.Label("<b>Dev Gym Controls</b>", new GUIStyle(GUI.skin.label) { richText = true });

        if (GUILayout.Button($"Restart Behaviors ({reloadSceneKey})"))
        {
            ReloadScene();
        }

        GUILayout.Space(6);
        hardRestart = GUILayout.Toggle(hardRestart, "Hard Restart (despawn/respawn)");

        GUILayout.EndArea();
    }

    public void RestartAllDemos()
    {
        BehaviorDemoSlot[] slots;
        if (demoRoot != null)
        {
            // Passing true includes inactive slots under demoRoot. The scene-wide search below
            // uses the default, which leaves inactive objects out.
            slots = demoRoot.GetComponentsInChildren<BehaviorDemoSlot>(true);
        }
        else
        {
            slots = FindObjectsByType<BehaviorDemoSlot>(FindObjectsSortMode.None);
        }

        int count = 0;
        foreach (var slot in slots)
        {
            if (slot == null) continue;

            if (hardRestart)
            {
                slot.StopDemo();
            }

            // StartDemo runs for each non-null slot, with StopDemo called first only when
            // hardRestart is set.
            slot.StartDemo();
            count++;
        }

        Debug.Log($"[GymRestartController] Restarted {count} demo slot(s).");
    }

    public void ReloadScene()
    {
        // Reloads by build index, so the active scene has to be listed in the build settings.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
