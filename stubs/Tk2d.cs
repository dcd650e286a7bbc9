// Stand-in for 2D Toolkit (tk2d), the UI toolkit and renderer the game draws with. Sprites and
// text meshes only hold their values (nothing is drawn); a MeshFilter on the same object gets
// bounds of the item's size, so scroll areas can measure their content. UI items raise their
// events when the host taps them. tk2dUIManager.KxCheckForModification is the game's own hook in
// its copy of 2D Toolkit; it does nothing here.
using System;
using UnityEngine;

public static class tk2dSystem
{
    public static string CurrentPlatform = "";
}

public static class tk2dUIManager
{
    public static void KxCheckForModification()
    {
    }
}

public class tk2dCameraResolutionOverride
{
    public enum AutoScaleMode
    {
        None,
        FitWidth
    }

    public AutoScaleMode autoScaleMode;
}

public class tk2dCamera : MonoBehaviour
{
    public tk2dCameraResolutionOverride[] resolutionOverride = { new tk2dCameraResolutionOverride() };

    // The game's layout is 640x960 units, centred on the camera.
    public Rect ScreenExtents
    {
        get { return new Rect(-320f, -480f, 640f, 960f); }
    }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    // Set by the host: a sprite's id is its index here.
    public string[] spriteNames = new string[0];

    public int GetSpriteIdByName(string name)
    {
        return Math.Max(0, Array.IndexOf(spriteNames, name));
    }
}

// Gives the object's MeshFilter (if any) a fresh mesh whose bounds have the item's size.
internal static class Tk2dMesh
{
    internal static void Fit(Component item, Bounds bounds)
    {
        MeshFilter filter = item.GetComponent<MeshFilter>();
        if (filter != null)
        {
            filter.sharedMesh = new Mesh();
            filter.sharedMesh.bounds = bounds;
        }
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);
    public int spriteId;

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField]
    Vector2 size;

    public Vector2 dimensions
    {
        get { return size; }
        set
        {
            size = value;
            Tk2dMesh.Fit(this, new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f)));
        }
    }

    void Awake()
    {
        dimensions = size;
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    const float CharWidth = 19f;
    const float LineHeight = 32f;

    [SerializeField]
    string content = "";
    public Color color = new Color(1f, 1f, 1f, 1f);
    public int maxChars;

    public string text
    {
        get { return content; }
        set
        {
            content = value;
            Tk2dMesh.Fit(this, GetEstimatedMeshBoundsForString(content));
        }
    }

    public void Commit()
    {
    }

    // A fixed width per character and height per line, centred on the object.
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = (str ?? "").Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Math.Max(longest, line.Length);
        }
        return new Bounds(Vector3.zero, new Vector3(longest * CharWidth, lines.Length * LineHeight, 0f));
    }

    void Awake()
    {
        text = content;
    }
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;

    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    // Host side: a press and release on the item; an item not shown can't be touched.
    public void Tap()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        OnDownUIItem?.Invoke(this);
        OnClickUIItem?.Invoke(this);
        if (sendMessageTarget != null && SendMessageOnClickMethodName != "")
        {
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
        }
        OnReleaseUIItem?.Invoke(this);
    }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName = "";

    [SerializeField]
    bool isOn;

    public bool IsOn
    {
        get { return isOn; }
        set { isOn = value; }
    }

    void OnEnable()
    {
        if (uiItem != null)
        {
            uiItem.OnClickUIItem += Toggle;
        }
    }

    void OnDisable()
    {
        if (uiItem != null)
        {
            uiItem.OnClickUIItem -= Toggle;
        }
    }

    void Toggle(tk2dUIItem item)
    {
        isOn = !isOn;
        if (sendMessageTarget != null && SendMessageOnToggleMethodName != "")
        {
            sendMessageTarget.SendMessage(SendMessageOnToggleMethodName);
        }
    }
}

public class tk2dUIScrollbar : MonoBehaviour
{
    public float scrollBarLength;
    public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT;

    [field: SerializeField]
    public float Value { get; set; }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public tk2dUIScrollbar scrollBar;
    public GameObject contentContainer;

    [SerializeField]
    float value;

    [field: SerializeField]
    public float ContentLength { get; set; }

    [field: SerializeField]
    public float VisibleAreaLength { get; set; }

    // The scrolled share of the content, 0 (top) to 1 (end).
    public float Value
    {
        get { return value; }
        set { this.value = Math.Clamp(value, 0f, 1f); }
    }
}

public class tk2dUITextInput : MonoBehaviour
{
    public bool isSelected;

    [field: SerializeField]
    public string Text { get; set; } = "";

    public void SetFocus()
    {
        isSelected = true;
    }
}
