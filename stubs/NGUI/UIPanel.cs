// Replacement for the NGUI toolkit (own code, not NGUI): a panel with a clip region, and a scroll
// view that drags its content under that clip, as a user's scroll does.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public delegate void OnClippingMoved(UIPanel panel);

    public OnClippingMoved onClipMove;

    /// <summary>The clip region in the panel's space (x, y its lower-left corner); zero width clips nothing.</summary>
    public Rect baseClipRegion;

    Vector2 mClipOffset;

    /// <summary>Moving the clip raises onClipMove.</summary>
    public Vector2 clipOffset
    {
        get => mClipOffset;
        set
        {
            if (value.x == mClipOffset.x && value.y == mClipOffset.y) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    Rect clipRect => new Rect(baseClipRegion.x + mClipOffset.x, baseClipRegion.y + mClipOffset.y, baseClipRegion.width, baseClipRegion.height);

    internal bool IsVisible(UIWidget w)
    {
        if (baseClipRegion.width <= 0f) return true;
        Rect r = w.RectIn(transform), c = clipRect;
        return r.xMin < c.xMax && r.xMax > c.xMin && r.yMin < c.yMax && r.yMax > c.yMin;
    }

    /// <summary>How far the target's active widgets must move to lie inside the clip region or, when
    /// larger than it, to cover it.</summary>
    internal Vector3 ConstrainOffset(Transform target)
    {
        UIWidget[] widgets = target.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0 || baseClipRegion.width <= 0f) return Vector3.zero;
        float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
        foreach (UIWidget w in widgets)
        {
            Rect r = w.RectIn(transform);
            (xMin, yMin) = (System.Math.Min(xMin, r.xMin), System.Math.Min(yMin, r.yMin));
            (xMax, yMax) = (System.Math.Max(xMax, r.xMax), System.Math.Max(yMax, r.yMax));
        }
        Rect c = clipRect;
        return new Vector3(Fit(xMin, xMax, c.xMin, c.xMax), Fit(yMin, yMax, c.yMin, c.yMax));
    }

    static float Fit(float min, float max, float areaMin, float areaMax)
    {
        bool larger = max - min > areaMax - areaMin;
        if (larger ? min > areaMin : min < areaMin) return areaMin - min;
        if (larger ? max < areaMax : max > areaMax) return areaMax - max;
        return 0f;
    }

    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Vector3 offset = ConstrainOffset(target);
        if (offset.magnitude < 0.001f) return false;
        if (immediate) target.localPosition += offset;
        else SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f);
        return true;
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public bool restrictWithinPanel = true;

    Vector3 mMoved;

    UIPanel panel => GetComponent<UIPanel>();

    /// <summary>Moves the content; the clip moves the other way, so it stays in place on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        mMoved += relative;
        panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
    }

    /// <summary>A user's drag by delta; with restrictWithinPanel the content then stops at its edges.</summary>
    public void Drag(Vector3 delta)
    {
        MoveRelative(delta);
        if (restrictWithinPanel) MoveRelative(panel.ConstrainOffset(transform));
    }

    public void ResetPosition()
    {
        MoveRelative(-mMoved);
    }
}
