// Replacement for the NGUI toolkit (own code, not NGUI): widgets, sprites, labels and atlases,
// with only the members that the game calls. Nothing is drawn; sizes and places are kept.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIWidget : UIWidgetContainer
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Pivot pivot = Pivot.Center;
    public int width = 100;
    public int height = 100;
    public int depth;

    public Transform cachedTransform => transform;

    /// <summary>Nothing is cached: places and visibility are worked out when asked.</summary>
    public void Invalidate(bool includeChildren) { }

    /// <summary>The placeholder art has no pixel size, so the widget keeps its own.</summary>
    public void MakePixelPerfect() { }

    /// <summary>Active and overlapping its panel's clip region (any place when the panel doesn't clip).</summary>
    public bool isVisible
    {
        get
        {
            if (!NGUITools.GetActive(this)) return false;
            UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
            return panel == null || panel.IsVisible(this);
        }
    }

    /// <summary>The widget's rectangle in the space of the given ancestor (positions summed, scale ignored).</summary>
    internal Rect RectIn(Transform ancestor)
    {
        Vector3 p = Vector3.zero;
        for (Transform t = transform; t != null && t != ancestor; t = t.parent) p += t.localPosition;
        float px = (int)pivot % 3 * 0.5f, py = 1f - (int)pivot / 3 * 0.5f;
        return new Rect(p.x - px * width, p.y - py * height, width, height);
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

/// <summary>A blank placeholder atlas: it has a name and no art.</summary>
public class UIAtlas : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public Overflow overflowMethod = Overflow.ShrinkContent;
    public int fontSize = 16;
    public bool supportEncoding = true;

    /// <summary>This game's change to the label: a new text clears the faces, each position of it is
    /// offered to ParseFace while it is processed, then CreateAllFace builds them.</summary>
    public UIFace mFace;

    string mText = "";

    public string text
    {
        get => mText;
        set
        {
            if (mText == value) return;
            mText = value ?? "";
            ProcessText();
        }
    }

    /// <summary>Measures the text with the stand-in font, a face taking one font-size cell; with
    /// ResizeFreely the label takes the printed size.</summary>
    void ProcessText()
    {
        NGUIText.fontSize = fontSize;
        if (mFace != null) mFace.ClearFace();
        float line = 0f, widest = 0f;
        int lines = 1, faces = 0, prev = 0;
        for (int i = 0; i < mText.Length;)
        {
            Match code = supportEncoding ? NGUIText.symbolCode.Match(mText, i) : Match.Empty;
            if (mFace != null && mFace.ParseFace(mText, ref i, mText.Length, faces))
            {
                faces++;
                line += fontSize;
            }
            else if (code.Success && code.Index == i) i += code.Length;
            else
            {
                if (mText[i] == '\n') (lines, line) = (lines + 1, 0f);
                else line += NGUIText.finalSpacingX + NGUIText.GetGlyph(mText[i], prev).advance;
                prev = mText[i++];
            }
            widest = Math.Max(widest, line);
        }
        if (overflowMethod == Overflow.ResizeFreely) (width, height) = ((int)Math.Ceiling(widest), lines * fontSize);
        if (mFace != null) mFace.CreateAllFace();
    }
}
