using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug helper that logs a RectTransform's size, pivot and positions in local, world, canvas and
/// screen space when Space is pressed.
/// </summary>
public class Rectsizetesting : MonoBehaviour
{
    public RectTransform rectTransform;  // The RectTransform you want to analyze
    public Vector2 Size;
    public Vector2 Center;


    // Method to match texture size to RectTransform size in canvas
    public void MatchTextureSizeToRectTransform(RectTransform rectTransform, float quality)
    {
        // Get the size of the RectTransform in local space (in Unity units)
        Vector2 rectTransformSize = rectTransform.rect.size;

        // Debug logs for the RectTransform size
        Debug.Log($" rect size is +" + rectTransformSize);

        // Calculate the center position of the RectTransform in canvas space
        Vector2 rectTransformCenter = (Vector2)rectTransform.position -
                                       new Vector2(0f, rectTransformSize.y * rectTransform.pivot.y);

        // Get the lossy scale of the RectTransform (this represents the scaling applied to the object)
        Vector3 lossyScale = rectTransform.lossyScale;

        // Debug log for the lossy scale
        Debug.Log("lossyscale is" + lossyScale);

        // Multiply the size by the lossy scale to get the actual size in world units
        Vector2 actualSize = new Vector2(rectTransformSize.x * lossyScale.x, rectTransformSize.y * lossyScale.y);

        // Log the actual size and center position in canvas space
        Debug.Log($"Actual size is {actualSize} and center is {rectTransformCenter}");
    }

    // Function to calculate left, right, top, and bottom margins based on center and scale
    public void CalculateMargins(Vector2 center, Vector2 scale)
{
    // Calculate left and right margins
    float left = ((100 - scale.x) / 2) + center.x;  // Left margin
    // Left and right together with scale.x always sum to 100, so inputs are treated as
    // percentages; e.g. center.x 0 and scale.x 60 give left 20 and right 20.
    float right = 100 - (left + scale.x);            // Right margin

    // Calculate bottom and top margins
    float bottom = ((100 - scale.y) / 2) + center.y; // Bottom margin
    // Same rule on the vertical axis: bottom + scale.y + top is 100.
    float top = 100 - (bottom + scale.y);            // Top margin

    // Debug log to check the calculated margins
    Debug.Log($"Left: {left} Right: {right} Top: {top} Bottom: {bottom}");
    // Reads the rectTransform field, not a parameter, so it must be assigned before this is
    // called.
    Debug.Log($"LocalPos{rectTransform.localPosition} Pos {rectTransform.position} AnchorPos{rectTransform.anchoredPosition} Poviot{rectTransform.pivot}");
    Debug.Log($" Center pos is+" + GetScreenCenterPosition(rectTransform) + $" Deltasize {rectTransform.sizeDelta} size {rectTransform.rect.size}");
}
    /// <summary>
    /// Passing a null camera to WorldToScreenPoint only holds for a Screen Space - Overlay canvas;
    /// a camera-rendered canvas needs its camera here.
    /// </summary>
    public Vector2 GetScreenCenterPosition(RectTransform rectTransform)
    {
        // Get the center of the RectTransform in local space
        Vector2 localCenter = rectTransform.rect.center;

        Debug.Log($" Rect center is" + localCenter);

        // Convert the local center to world space
        Vector3 worldCenter = rectTransform.TransformPoint(localCenter);

        // Convert the world position to screen space
        Vector2 screenCenter = RectTransformUtility.WorldToScreenPoint(null, worldCenter);

        // Return the calculated screen position
        return screenCenter;
    }

    /// <summary>
    /// Every press logs again; nothing runs unless Space goes down this frame.
    /// </summary>
    private void Update()
    {
         // Check if space bar is pressed
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Update debug panel with positions when Space is pressed
            CalculateCenter();

            Debug.Log($"Pos {rectTransform.position.ToString()} LocalPos {rectTransform.localPosition.ToString()} Center" + rectTransform.rect.center.ToString());
        }
    }


    private void CalculateCenter()
    {
        // Throws if no Canvas is above rectTransform, unlike GetCanvasRelativeLocalPosition, which
        // checks for that case.
        Vector2 size = rectTransform.GetComponentInParent<Canvas>().GetComponent<RectTransform>().sizeDelta;

        Debug.Log($" Relative size " +size);
        // Subtracts half the canvas size from a world position, so the result only reads as
        // canvas-relative when world units match canvas units.
        Vector2 center = (Vector2)rectTransform.position - size / 2f;
        Debug.Log($" Canter is {center}");

        Debug.Log("AnchoredPos" + rectTransform.anchoredPosition.ToString());

       Debug.Log("Relative Local Pos" + GetCanvasRelativeLocalPosition());



    }
    // Get the local position of the RectTransform relative to its Canvas
    public Vector3 GetCanvasRelativeLocalPosition()
    {
        Canvas parentCanvas = rectTransform.GetComponentInParent<Canvas>();

        // Returning zero here cannot be told apart from an element sitting at the canvas origin.
        if (parentCanvas == null)
        {
            Debug.LogWarning("No Canvas found in parent hierarchy.");
            return Vector3.zero;
        }

        RectTransform canvasRect = parentCanvas.GetComponent<RectTransform>();

        // Get the world position of the RectTransform
        Vector3 worldPosition = rectTransform.position;

        // Convert world position to position relative to the canvas
        Vector3 relativeLocalPosition = canvasRect.InverseTransformPoint(worldPosition);

        // Expressed in the canvas's local space, so canvas scaling is already taken out.
        return relativeLocalPosition;
    }
}
