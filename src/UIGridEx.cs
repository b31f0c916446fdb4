/*
 * Places its child transforms on a grid of cellWidth by cellHeight cells, filling rows for
 * Horizontal and columns for Vertical, wrapping after maxPerLine cells when that is above 0 and
 * leaving out cells listed in emptyIndex. Reposition does the work: Start runs it once with
 * animation off, and setting repositionNow enables the component so Update runs it on the next
 * frame and switches itself off again. Children are taken in hierarchy order or sorted by name, as
 * numbers or text; after layout the grid can constrain itself to its panel and then calls
 * onReposition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 这是一个自动排版容器
/// 以枚举设置排列方式
/// </summary>

public class UIGridEx : UIWidgetContainer
{
    // 设置排列方式
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }
    public Arrangement arrangement;
    /// <summary>
    /// 1-based numbers of cells to leave empty, counted as maxPerLine * y + x + 1, or x + 1 when
    /// maxPerLine is 0; with maxPerLine 3 and {2}, three children go to cells (0,0), (2,0) and
    /// (0,1). Reposition reads its Length, so it must not be null; an empty array means no gaps.
    /// </summary>
    public int[] emptyIndex;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// 0 keeps every child on one line with no wrapping.
    /// </summary>
    public int maxPerLine = 0;
    public bool hideInactive = true;
    public bool animateSmoothly = false;
    public bool sorted = false;
    /// <summary>
    /// Used only when sorted is true: numeric name order instead of plain string order.
    /// </summary>
    public bool sortedByIndex = true;
    public OnReposition onReposition;
    /// <summary>
    /// When set, the panel found in Init constrains this transform to its bounds after layout.
    /// </summary>
    public bool autoShowInPanel = false;
    public bool _toward = true;
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    // 重新排列
    private bool mReposition = false;

    private UIPanel mPanel;

    private bool mInitDone = false;
    public bool startReposition = true;
    private void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }
    /// <summary>
    /// Turns animation off for the first layout so children snap into place, then disables the
    /// component so Update runs only after repositionNow.
    /// </summary>
    private void Start()
    {
        // 判断是否注册
        if (!mInitDone) Init();
        bool smooth = animateSmoothly;
        animateSmoothly = false;
        if (startReposition)
        {
            Reposition();
        }
        animateSmoothly = smooth;
        enabled = false;
    }

    /// <summary>
    /// One layout per enable: the component switches itself off after each frame.
    /// </summary>
    private void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    //排序
    static public int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
    static public int SortByNameUntoward(Transform a, Transform b) { return -string.Compare(a.name, b.name); }
    /// <summary>
    /// Numeric names sort by value, so "2" comes before "10" where string order would put "10"
    /// first.
    /// </summary>
    static public int SortByNameIndex(Transform a, Transform b)
    {
        int v1 = 0, v2 = 0;
        // Children whose names are not integers sort after those that are, by name among themselves.
        if (!int.TryParse(a.name, out v1)) { return int.TryParse(b.name, out v2) ? 1 : string.Compare(a.name, b.name); }
        if (!int.TryParse(b.name, out v2)) { return -1; }
        if (v1 > v2) return 1;
        else if (v1 < v2) return -1;
        else return 0;
    }
    /// <summary>
    /// Same grouping with numeric names in descending order and other names in reverse string
    /// order.
    /// </summary>
    static public int SortByNameIndexUntoward(Transform a, Transform b)
    {
        int v1 = 0, v2 = 0;
        if (!int.TryParse(a.name, out v1)) { return int.TryParse(b.name, out v2) ? 1 : -string.Compare(a.name, b.name); }
        if (!int.TryParse(b.name, out v2)) { return -1; }
        if (v1 > v2) return -1;
        else if (v1 < v2) return 1;
        else return 0;
    }
    /// <summary>
    /// During play, a call before Init on an active grid only sets mReposition and leaves the
    /// layout to a later Update.
    /// </summary>
    [ContextMenu("Execute")]
    public void Reposition()
    {
        // 只要Reposition调用，先判断是否完成注册
        if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
        {
            mReposition = true;
            return;
        }

        // 如果没有完成注册，当前注册

        if (!mInitDone) Init();
        mReposition = false;

        // 起始的位置
        Transform myTrans = transform;
        int x = 0;
        int y = 0;

        if (sorted)
        {
            List<Transform> list = new List<Transform>();

            // With hideInactive, inactive children are left out of the list before sorting.
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if (t)
                {
                    if (hideInactive == true)
                    {
                        if (NGUITools.GetActive(t.gameObject))
                        {
                            list.Add(t);
                        }
                    }
                    else
                    {
                        list.Add(t);
                    }
                }
            }
            if (sortedByIndex)
                list.Sort(SortByNameIndex);
            else
                list.Sort(SortByName);

            for (int index = 0, imax = list.Count; index < imax; ++index)
            {
                Transform t = list[index];

                // 如果子物体不为null，是否需要隐藏
                if (false == NGUITools.GetActive(t.gameObject) && true == hideInactive) continue;
                // Steps the cursor past empty cells, wrapping to the next line at maxPerLine; with
                // maxPerLine 0 it only moves along x.
                while (isEmptyIndex(x, y))
                {
                    if (++x >= maxPerLine && maxPerLine > 0)
                    {
                        x = 0;
                        ++y;
                    }
                    if (!isEmptyIndex(x, y))
                    {
                        break;
                    }
                }
                float depth = t.localPosition.z;
                // Horizontal puts x across and y down; Vertical swaps them so x runs down a
                // column. The child's z is kept.
                Vector3 pos = (arrangement == Arrangement.Horizontal) ?
                    new Vector3(cellWidth * x, -cellHeight * y, depth) :
                    new Vector3(cellWidth * y, -cellHeight * x, depth);

                if (animateSmoothly && Application.isPlaying)
                {
                    // Animates the child toward its cell with spring strength 15 instead of
                    // jumping there.
                    SpringPosition.Begin(t.gameObject, pos, 15f);
                }
                else
                {
                    t.localPosition = pos;
                }
                // Advances the cursor one cell, wrapping to a new line after maxPerLine cells.
                if (++x >= maxPerLine && maxPerLine > 0)
                {
                    x = 0;
                    ++y;
                }
            }
        }
        else
        {
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                // 如果子物体不为null，是否需要隐藏
                if (false == NGUITools.GetActive(t.gameObject) && true == hideInactive) continue;

                while (isEmptyIndex(x, y))
                {
                    if (++x >= maxPerLine && maxPerLine > 0)
                    {
                        x = 0;
                        ++y;
                    }
                    if (!isEmptyIndex(x, y))
                    {
                        break;
                    }
                }
                // 只受到X，Y轴影响
                float depth = t.localPosition.z;
                // 根据枚举判断进行横向或纵向排列
                Vector3 pos = (arrangement == Arrangement.Horizontal) ?
                    new Vector3(cellWidth * x, -cellHeight * y, depth) :
                    new Vector3(cellWidth * y, -cellHeight * x, depth);

                // 如果自动排列，动态排列子物体
                if (animateSmoothly && Application.isPlaying)
                {
                    SpringPosition.Begin(t.gameObject, pos, 15f);
                }
                else
                {
                    t.localPosition = pos;
                }
                // 横向排列的时候一排多少个子物体跳转
                if (++x >= maxPerLine && maxPerLine > 0)
                {
                    x = 0;
                    ++y;
                }
            }
        }
        if (autoShowInPanel == true && mPanel != null)
        {
            mPanel.ConstrainTargetToBounds(myTrans, true);
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }

    /// <summary>
    /// True when the 1-based number of cell (x, y) appears in emptyIndex.
    /// </summary>
    private bool isEmptyIndex(int x, int y)
    {
        if (emptyIndex.Length > 0)
        {
            int index = 0;
            if (maxPerLine > 0)
            {
                index = maxPerLine * y + x;
            }
            else
            {
                index = x;
            }
            bool isEmpty = false;
            for (int i = 0; i < emptyIndex.Length; ++i)
            {
                if (index == emptyIndex[i] - 1)
                {
                    isEmpty = true;
                    break;
                }
            }
            return isEmpty;
        }
        return false;
    }

    public delegate void OnReposition();
}
