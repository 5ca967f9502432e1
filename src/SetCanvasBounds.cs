/*
 * Fits a panel's anchors to a screen area, re-applying them on any frame where the area changes.
 * The area is the full screen, so the panel stretches over the whole canvas.
 */
using UnityEngine;

using SytaTo;

public class SetCanvasBounds : MonoBehaviour {

    public RectTransform canvas;
    public RectTransform panel;

    /// <summary>
    /// Starts as an empty rect, so the first Update always sees a difference and applies the area.
    /// </summary>
    Rect lastSafeArea = new Rect(0, 0, 0, 0);

    Rect GetSafeArea()
    {
        float x = 0;
        float y = 0;
        float w = Screen.width;
        float h = Screen.height;

        return new Rect(x, y, w, h);
    }

    // Use this for initialization
    void Start()
    {
    }

    void ApplySafeArea(Rect area)
    {
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
    
        // Dividing by the screen size turns pixels into 0 to 1 anchors: on a 1080x1920 screen the
        // full area gives anchorMin (0,0) and anchorMax (1,1).
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    // Update is called once per frame
    void Update()
    {
        Rect safeArea = GetSafeArea();

        if (safeArea != lastSafeArea)
        {
            ApplySafeArea(safeArea);
        }
    }
}
