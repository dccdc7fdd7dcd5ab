/*
 * Mirrors the assigned camera's zoom percent onto a child slider every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ZoomSlider : MonoBehaviour
{
    [SerializeField] private HandheldCamera photoCamera;

    private Slider slider;
    private void Awake() {
        slider = GetComponentInChildren<Slider>();
    }

    private void Update() {
        if (!photoCamera) return;
        // Sets the value without firing onValueChanged, so the display never feeds back into
        // listeners.
        slider.SetValueWithoutNotify(photoCamera.ZoomPercent);
    }

    private void OnEnable() {
        if (!photoCamera) return;
    }

    private void OnDisable() {
    }

    
}
