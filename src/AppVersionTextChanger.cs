/*
 * Shows the application version, prefixed with "Ver. ", in a text field whenever enabled.
 */
using TMPro;
using UnityEngine;

public class AppVersionTextChanger : MonoBehaviour
{
    [SerializeField] private TMP_Text mAppVersionText;

    public void OnEnable()
    {
        mAppVersionText.SetText("Ver. " + Application.version);
    }
}
