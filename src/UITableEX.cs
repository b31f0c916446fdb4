/*
 * Adds an active copy of itemTemplate under this grid and returns its transform, so the caller can
 * bind data to it.
 */
using UnityEngine;

/// <summary>
/// 复用容器：按模板在自身下添加子项，由格子排列
/// </summary>
public class UITableEX : UIGrid
{
    public GameObject itemTemplate;

    /// <summary>
    /// data 是新子项对应的数据，由调用者绑定到子项上
    /// </summary>
    public Transform Add(object data, bool reposition, bool immediately)
    {
        GameObject go = NGUITools.AddChild(gameObject, itemTemplate);
        go.SetActive(true);
        // reposition with immediately lays the grid out at once. reposition alone defers the
        // layout to the grid's next Update. Without reposition, the copy stays where AddChild
        // placed it.
        if (reposition && immediately)
        {
            Reposition();
        }
        else if (reposition)
        {
            repositionNow = true;
        }

        return go.transform;
    }
}
