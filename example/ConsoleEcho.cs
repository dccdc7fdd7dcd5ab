// The renderer's stand-in for one element the player sees: writes to the console what the element shows when it
// changes (a notification's text), or a line when the element appears.
using System;
using TMPro;
using UnityEngine;

public class ConsoleEcho : MonoBehaviour
{
    public string Shown;
    string last = "";

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(Shown)) ConsoleInput.Output(Shown);
    }

    void LateUpdate()
    {
        var text = GetComponent<TMP_Text>();
        if (text == null || text.text == last) return;
        last = text.text;
        if (!string.IsNullOrWhiteSpace(last)) ConsoleInput.Output($"[{name}] {last.Replace("\n", " / ")}");
    }
}
