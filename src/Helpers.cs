using UnityEngine;

/// <summary>
/// Shared helpers.
/// </summary>
public static class Helpers
{
    /// <summary>
    /// Shows or hides an object and all its children without deactivating anything: scripts keep
    /// running and colliders stay findable while hidden. Renderers use forceRenderingOff, which
    /// leaves their enabled flag (a tile's choice of mesh) as it is.
    /// </summary>
    public static void ChangeObjectVisibility(Transform root, bool visible)
    {
        Renderer renderer = root.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.forceRenderingOff = !visible;
        }

        Light light = root.GetComponent<Light>();
        if (light != null)
        {
            light.enabled = visible;
        }

        Canvas canvas = root.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.enabled = visible;
        }

        foreach (Transform child in root)
        {
            ChangeObjectVisibility(child, visible);
        }
    }
}
