/*
 * Quits the application when the Button on the same GameObject is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitButton : MonoBehaviour
{
    [SerializeField] Button _button;

    void Awake()
    {
        // Overwrites any Inspector-assigned value with this GameObject's own Button.
        _button = GetComponent<Button>();
    }

    void Start()
    {
        // Runs after Awake, so _button is already fetched.
        _button.onClick.AddListener(HandleQuitInput);
    }

    void HandleQuitInput()
    {
        Application.Quit();
    }
}
