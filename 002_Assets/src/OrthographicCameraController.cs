/*
 * Keeps the camera's visible world width fixed at orthoWidth by deriving the orthographic
 * half-height from the screen aspect, and recomputes it when the aspect changes or a zoom factor
 * is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthographicCameraController : MonoBehaviour
{
    private float orthoWidth = 17.76846f;

    float resolution;
    float fullSize;
    float zoom;

    void Awake()
    {
        zoom = 1;
        UpdateCamera();
    }

    void Update()
    {
        float res = (float)Screen.width / Screen.height;
        if (res != resolution)
            UpdateCamera();
    }

    void UpdateCamera()
    {
        resolution = (float)Screen.width / Screen.height;
        // For 1920x1080: 17.76846 / 1920 * 1080 ≈ 9.995 half-height, so zoom 2 shows twice the
        // area.
        fullSize = orthoWidth / Screen.width * Screen.height;
        GetComponent<Camera>().orthographicSize = fullSize * zoom;
    }
    public void Zoom(float zoom)
    {
        this.zoom = zoom;
        UpdateCamera();
    }
}
