using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class GraphicsSettingsFailsafe : MonoBehaviour
{
    [SerializeField] private UniversalRenderPipelineAsset urpAsset;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Check if the default render pipeline is not set in GraphicsSettings
        if (GraphicsSettings.defaultRenderPipeline == null)
        {
            // Restores the render pipeline when graphics settings come up without one, so URP
            // shaders still draw.
            Debug.LogWarning("URP asset was null, assigning it manually.");
            // Manually assign the URP asset if it's null
            GraphicsSettings.defaultRenderPipeline = urpAsset;
            // Optionally update the quality settings to ensure the new asset is used
            QualitySettings.renderPipeline = urpAsset;
        }
    }
}
