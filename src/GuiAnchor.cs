using UnityEngine;

/// <summary>
/// Places its transform at a point of the screen extents plus anchorOffset. It is set up again after
/// resizes and language changes through Globals.languageManager.listGuiAnchor.
/// </summary>
public class GuiAnchor : NorvitiaMonoBehaviour
{
    public enum AnchorPoint
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    public AnchorPoint anchor = AnchorPoint.Center;
    public Vector2 anchorOffset;

    void Awake()
    {
        Globals.languageManager.listGuiAnchor.Add(this);
    }

    void Start()
    {
        Setup();
        StartCoroutine(SetupAtEndOfFrame());
    }

    /// <summary>
    /// Sets up again once every Start of this frame has run, so an offset they change (MoveDownOnPaid)
    /// is applied.
    /// </summary>
    System.Collections.IEnumerator SetupAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        Setup();
    }

    /// <summary>
    /// Columns map to the left edge, centre or right edge and rows to the top edge, centre or bottom
    /// edge, e.g. BottomRight with a 640x960 screen centred at 0 gives (320, -480) before the offset.
    /// </summary>
    public void Setup()
    {
        Rect extents = Globals.adminBehavior.tkCamera.ScreenExtents;
        int column = (int)anchor % 3;
        int row = (int)anchor / 3;

        float x = extents.xMin + extents.width * column / 2f;
        float y = extents.yMax - extents.height * row / 2f;

        trans.localPosition = new Vector3(x + anchorOffset.x, y + anchorOffset.y, trans.localPosition.z);
    }
}
