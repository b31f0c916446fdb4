using UnityEngine;

/// <summary>
/// 列表行上的数据下标
/// </summary>
public class UIVisitor : MonoBehaviour
{
    public int Index;
}
