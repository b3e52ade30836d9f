using UnityEngine;

/// <summary>
/// Sits on the camera that draws only the scissor layer and keeps the screen rectangle that
/// camera is clipped to.
/// </summary>
public class CameraScissor : MonoBehaviour
{
    /// <summary>
    /// The clip rectangle in screen space (world space of the canvas).
    /// </summary>
    public Rect m_ScreenRect;

    /// <summary>
    /// Converts the rect from the container's local space to screen space through its corners.
    /// </summary>
    public void SetScissorRect(RectTransform container, Rect rectInContainerSpace)
    {
        Vector3 min = container.TransformPoint(rectInContainerSpace.min);
        Vector3 max = container.TransformPoint(rectInContainerSpace.max);
        m_ScreenRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }
}
