// Replacement for the NGUI toolkit (own code, not NGUI): the helpers and the text measuring that
// the game calls, with a plain stand-in font whose glyphs all advance half the font size.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        go.transform.parent = parent.transform;
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    public static bool GetActive(Behaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;
    public static bool GetActive(GameObject go) => go && go.activeInHierarchy;

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    public static void Destroy(Object obj) => Object.Destroy(obj);
}

public class BMSymbol
{
    public string sequence;
    public int advance;
    public int length => sequence.Length;
}

public static class NGUIText
{
    public class GlyphInfo
    {
        public float advance;
    }

    public static int fontSize = 16;
    public static float finalSpacingX = 0f;
    public static float pixelSize = 1f;
    public static bool useSymbols = false;

    /// <summary>Colour and style codes: [rrggbb], [-], [b], [/b] and the like.</summary>
    internal static readonly Regex symbolCode = new Regex(@"\[(?:[0-9a-fA-F]{6}|-|/?[bisuc])\]");

    public static string StripSymbols(string text) => text == null ? null : symbolCode.Replace(text, "");

    /// <summary>The stand-in font's symbols: none unless a host adds some.</summary>
    public static List<BMSymbol> symbols = new List<BMSymbol>();

    public static BMSymbol GetSymbol(string text, int offset, int textLength) =>
        symbols.Find(s => string.CompareOrdinal(text, offset, s.sequence, 0, s.length) == 0 && offset + s.length <= textLength);

    public static GlyphInfo GetGlyph(int ch, int prev) => new GlyphInfo { advance = fontSize * 0.5f };
}
