/*
 * Looks up item icon settings by face key. The first lookup reads the ItemConfig resource into a
 * dictionary, and later lookups answer from that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemConfigManager
{
    private static ItemConfigManager ms_instance;

    public static ItemConfigManager Instance()
    {
        if (ms_instance == null)
        {
            ms_instance = new ItemConfigManager();
        }

        return ms_instance;
    }

    private Dictionary<string, ItemConfig> m_byFace;

    /// <summary>
    /// 道具表 Resources/ItemConfig.txt：每行 表情、图集、图标，以制表符分隔
    /// </summary>
    public ItemConfig getItemConfigByFace(string face)
    {
        if (m_byFace == null)
        {
            m_byFace = new Dictionary<string, ItemConfig>();
            foreach (string line in Resources.Load<TextAsset>("ItemConfig").text.Split('\n'))
            {
                string[] cols = line.Split('\t');
                // Rows without exactly three tab-separated columns are skipped. For a repeated
                // face, the last row wins.
                if (cols.Length == 3)
                {
                    m_byFace[cols[0]] = new ItemConfig { face = cols[0], icon_atlas = cols[1], icon = cols[2] };
                }
            }
        }

        ItemConfig item;
        // An unknown face returns null instead of throwing.
        m_byFace.TryGetValue(face, out item);
        return item;
    }
}
