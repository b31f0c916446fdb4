/*
 * Caches one UIAtlas component per name in a lazily created shared manager. The first request for
 * a name creates the component on a new GameObject named after it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 按名字取图集；图集是空白占位图
/// </summary>
public class UIAtlasManager
{
    private static UIAtlasManager ms_ins;

    public static UIAtlasManager Ins
    {
        get
        {
            if (ms_ins == null)
            {
                ms_ins = new UIAtlasManager();
            }

            return ms_ins;
        }
    }

    private Dictionary<string, UIAtlas> m_atlases = new Dictionary<string, UIAtlas>();

    public UIAtlas GetAtlas(string atlasName)
    {
        UIAtlas atlas;
        // A cached atlas that compares equal to null, as a destroyed Unity object does, is
        // rebuilt. DontDestroyOnLoad keeps new atlases across scene loads.
        if (!m_atlases.TryGetValue(atlasName, out atlas) || atlas == null)
        {
            atlas = new GameObject(atlasName).AddComponent<UIAtlas>();
            Object.DontDestroyOnLoad(atlas);
            m_atlases[atlasName] = atlas;
        }

        return atlas;
    }
}
