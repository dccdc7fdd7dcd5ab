/*
 * Debug overlay listing the HandheldCamera's ColliderOverlaps as a count and one name per line,
 * shown only while ScoreManager.Instance.VisualizeScores is on.
 */
using TMPro;
using UnityEngine;

public class CameraUIDebug : MonoBehaviour
{

    [SerializeField] private TMP_Text visibleBirdsText;
    [SerializeField] private TMP_Text birdsListText;
    [SerializeField] private HandheldCamera handheldCamera;
    string birdsListValue = "";
   
    private void OnEnable()
    {
        // Replaces any assigned camera with the first one found on each enable; Update does
        // nothing if none exists.
        handheldCamera = FindFirstObjectByType<HandheldCamera>();
    }

    void Update()
    {
        if (!handheldCamera)
            return;
        
        if (!ScoreManager.Instance.VisualizeScores)
        {
            visibleBirdsText.SetText(string.Empty);
            birdsListText.SetText(string.Empty);
            return;
        }
        
        visibleBirdsText.SetText($"Colliders: {handheldCamera.ColliderOverlaps.Length}");
        if (handheldCamera.ColliderOverlaps.Length > 0)
        {
            birdsListValue = "";
            foreach (var c in handheldCamera.ColliderOverlaps)
                birdsListValue += $"{c.transform.name}\n";
        }
        else
            birdsListValue = "";
        birdsListText.SetText(birdsListValue);
    }
}
