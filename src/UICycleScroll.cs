/*
 * Keeps a fixed set of row widgets under an NGUI grid and recycles them as the scroll view's clip
 * moves, so a long data list needs only showCount widgets. Init parks earlier widgets under a
 * holder, reuses or clones widgets from the template, lets the grid lay them out once and records
 * the first widget's position as the origin for later placement. Each clip move runs TickUpdate,
 * which, when only one end line is visible, carries a line of widgets from the hidden end to the
 * visible end with new data indices. ExcuteChangeEvent reads each index from the widget's name or
 * UIVisitor and calls back or hides it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class UICycleScroll : MonoBehaviour
{
    /// <summary>
    /// Called for each widget whose data index is inside the data count, with that index, so the
    /// caller can fill the row.
    /// </summary>
    public delegate void UpdateItemDelegate(UIWidget widget, int index);

    public UIScrollView scrollView;
    public UIGrid grid;
    public Transform m_itemPrototype;

    private UpdateItemDelegate OnUpdateItem;

    /// <summary>
    /// Widgets in on-screen order: element 0 sits in the first laid-out line and the last element
    /// in the farthest one; TickUpdate moves elements between the ends so this order holds.
    /// </summary>
    List<UIWidget> mItemList = new List<UIWidget>();
    /// <summary>
    /// Widgets per grid line, taken from grid.maxPerLine in Awake; a maxPerLine of 0 counts as 1,
    /// so TickUpdate then moves one widget per step.
    /// </summary>
    int mMaxPerLine = 0;

    Transform mCachedTransform;

    /// <summary>
    /// Lowest data index; UpdateList sets it to 0, and TickUpdate stops recycling toward the start
    /// once the first widget's index reaches it.
    /// </summary>
    int mStartIndex;
    /// <summary>
    /// Data count; ExcuteChangeEvent deactivates widgets whose index is negative or not below it.
    /// </summary>
    int mMaxCount;

    /// <summary>
    /// Local position of the first widget right after the grid's layout in Init; TickUpdate and
    /// Reset place widgets at this point plus a cell offset computed from their index.
    /// </summary>
    Vector3 _firstPosition;

    /// <summary>
    /// Widgets released by an earlier Init, used before any new clone is made.
    /// </summary>
    private Queue<UIWidget> mHiddenQueue = new Queue<UIWidget>();

    /// <summary>
    /// Holder created in Awake under the scroll view's parent; parked widgets are moved here so
    /// they are no longer children of the grid.
    /// </summary>
    private Transform _recycleRoot;

    /// <summary>
    /// Falls back to the first child as the template and hides it whenever there is one, so the
    /// template itself is never shown as a live row.
    /// </summary>
    public Transform itemPrototype 
    {
        get 
        {
            if (m_itemPrototype == null && transform.childCount != 0)
            {
                m_itemPrototype = transform.GetChild(0);
            }
            if (m_itemPrototype != null)
            {
                m_itemPrototype.gameObject.SetActive(false);
            }
            return m_itemPrototype;
        }
    }

    /// <summary>
    /// Fills missing references from this object and assigns OnMove as the panel's onClipMove,
    /// replacing any handler already in that field, so each clip movement drives TickUpdate.
    /// </summary>
    void Start()
    {
        if (scrollView == null)
        {
            scrollView = gameObject.GetComponent<UIScrollView>();
        }

        if (grid == null)
        {
            grid = gameObject.GetComponent<UIGrid>();
        }

        if (scrollView != null)
        {
            UIPanel panel = scrollView.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.onClipMove = OnMove;
            }
        }
    }

    void OnMove(UIPanel panel)
    {
        TickUpdate();
    }

    /// <summary>
    /// Rebuilds the row set for a new data count; when both template and itemPrototype are null it
    /// returns with nothing changed. registAction runs only for newly cloned objects, so with 4
    /// widgets queued and showCount 10, 4 are reused and 6 are cloned and registered. The grid must
    /// lay the widgets out before _firstPosition is read, and UpdateList must set mMaxCount before
    /// ExcuteChangeEvent compares indices with it.
    /// </summary>
    public void Init(Transform template, int showCount, int dataCount, UpdateItemDelegate onUpdateItem, System.Action<GameObject> registAction)
    {
        if (template == null)
        {
            template = itemPrototype;
        }

        if (template == null)
        {
            return;
        }

        OnUpdateItem = onUpdateItem;

        // Every current widget goes back to the pool before the new set is built.
        for (int i = 0, imax = mItemList.Count; i < imax; ++i)
        {
            mItemList[i].cachedTransform.parent = _recycleRoot;
            mItemList[i].gameObject.SetActive(false);
            mHiddenQueue.Enqueue(mItemList[i]);
        }

        mItemList.Clear();

        for (int i = 0; i < showCount; ++i)
        {
            UIWidget widget = null;
            if (mHiddenQueue.Count > 0)
            {
                widget = mHiddenQueue.Dequeue();
            }
            else
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, template.gameObject);
                if (registAction != null)
                {
                    registAction(go);
                }
                widget = go.GetComponent<UIWidget>();
                if (widget == null)
                {
                    widget = go.AddComponent<UIWidget>();
                }
            }
            // Reused widgets come from the holder, so they are put back under the grid for
            // Reposition to place them.
            widget.cachedTransform.parent = grid.transform;
            widget.gameObject.SetActive(true);

            UIVisitor visitor = widget.GetComponent<UIVisitor>();
            if (visitor != null)
            {
                // ExcuteChangeEvent reads the row index from UIVisitor.Index when present, otherwise
                // from the GameObject name; TickUpdate parses the name, so it is written for all.
                visitor.Index = mItemList.Count;
            }
            widget.name = mItemList.Count.ToString();

            mItemList.Add(widget);
        }
        // Reposition puts the new widgets in their start slots, and ResetPosition returns the
        // scroll view to its start, matching a start index of 0.
        grid.enabled = true;
        grid.Reposition();
        scrollView.ResetPosition();
        UpdateList(dataCount);
        if (mItemList.Count > 0)
        {
            _firstPosition = mItemList[0].cachedTransform.localPosition;
        }
        ExcuteChangeEvent(mItemList);
    }

    /// <summary>
    /// Changes the data count without moving widgets or the scroll view, then re-evaluates the
    /// current rows; going from 20 to 5 items while rows 0 to 9 are shown calls back for 0 to 4 and
    /// hides 5 to 9.
    /// </summary>
    public void ChangeDataCount(int dataCount)
    {
        mMaxCount = dataCount;
        ExcuteChangeEvent(mItemList);
    }

    /// <summary>
    /// Names each widget by its list position and activates only the first dataCount of them; with
    /// 10 widgets and a data count of 3, widgets 3 to 9 are deactivated. TickUpdate later parses
    /// these names as integers.
    /// </summary>
    void UpdateList(int dataCount)
    {
        mStartIndex = 0;
        mMaxCount = dataCount;
        for (int i = 0; i < mItemList.Count; ++i)
        {
            UIWidget widget = mItemList[i];
            widget.name = i.ToString();
            widget.Invalidate(true);
            widget.gameObject.SetActive(i < dataCount);
        }
    }

    /// <summary>
    /// An index outside 0 to mMaxCount - 1 hides the widget; one inside activates it and, if a
    /// callback is set, passes it the index. Without a UIVisitor the name is parsed with int.Parse,
    /// which throws FormatException for a non-numeric name.
    /// </summary>
    void ExcuteChangeEvent(List<UIWidget> widgets)
    {
        for (int i = 0, imax = widgets.Count; i < imax; ++i)
        {
            UIVisitor visitor = widgets[i].GetComponent<UIVisitor>();
            int index = 0;
            if (visitor != null)
            {
                index = visitor.Index;
            }
            else
            {
                index = int.Parse(widgets[i].name);
            }
            if (index >= 0 && index < mMaxCount)
            {
                widgets[i].gameObject.SetActive(true);
                if (OnUpdateItem != null)
                {
                    OnUpdateItem(widgets[i], index);
                }
            }
            else
            {
                widgets[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs before Start and looks for the scroll view and grid among the children of this object's
    /// parent, so the component expects a parent that holds both. A grid maxPerLine of 0, meaning
    /// no wrapping, is counted as one widget per line.
    /// </summary>
    void Awake()
    {
        mCachedTransform = this.transform;

        if (scrollView == null)
        {
            scrollView = mCachedTransform.parent.GetComponentInChildren<UIScrollView>();
        }

        _recycleRoot = NGUITools.AddChild(scrollView.transform.parent.gameObject).transform;

        if (grid == null)
        {
            grid = mCachedTransform.parent.GetComponentInChildren<UIGrid>();
        }

        mMaxPerLine = grid.maxPerLine > 0 ? grid.maxPerLine : 1;
    }

    /// <summary>
    /// Decides from visibility which way the list has scrolled. If the first line is visible and
    /// the last is not, widgets from the end move to the front with lower indices (direction 1); if
    /// only the last line is visible, widgets from the front move to the end with higher indices
    /// (direction -1). With 2 per line, widgets named 4 to 13 and only the last line visible, the
    /// base index is 13 and widgets 4 and 5 become 14 and 15 at the end.
    /// </summary>
    void TickUpdate()
    {
        if (isReset == true)
        {
            return;
        }

        // With one line of widgets or less, both ends are the same line and there is nothing to move.
        if (mItemList.Count <= mMaxPerLine)
        {
            return;
        }

        int sourceIndex = -1;
        int targetIndex = -1;
        int direction = 0;
        bool isFirstLineVisible = false;
        bool isLastLineVisible = false;

        for (int z = 0; z < mMaxPerLine; ++z)
        {
            if (mItemList[z].isVisible)
            {
                isFirstLineVisible = true;
            }

            if (mItemList[mItemList.Count - 1 - z].isVisible)
            {
                isLastLineVisible = true;
            }
        }

        // Both ends visible means every row fits in view; neither visible means the view lies
        // between them; either way no line needs moving.
        if (isFirstLineVisible == isLastLineVisible)
        {
            return;
        }

        if (isFirstLineVisible)
        {
            sourceIndex = mItemList.Count - 1;
            targetIndex = 0;
            direction = 1;
        }
        else if (isLastLineVisible)
        {
            sourceIndex = 0;
            targetIndex = mItemList.Count - 1;
            direction = -1;
        }

        // Index of the widget at the end that receives widgets; new indices continue outward from
        // it.
        int baseIndex = int.Parse(mItemList[targetIndex].gameObject.name);

        // At the data ends no widgets move and the scroll view keeps its content within the panel;
        // between them that restriction is lifted while widgets are recycled. Indices produced
        // past the data count are hidden by ExcuteChangeEvent.
        if (baseIndex <= mStartIndex || baseIndex >= mMaxCount - 1)
        {
            scrollView.restrictWithinPanel = true;
            return;
        }
        else
        {
            scrollView.restrictWithinPanel = false;
        }
        mMovedWidgets.Clear();
        for (int i = 0; i < mMaxPerLine; ++i)
        {
            int index = baseIndex - (1 + i) * direction;
            Vector3 offset = Vector3.zero;
            if ((grid.arrangement == UIGrid.Arrangement.Horizontal && grid.maxPerLine > 0) 
                || (grid.arrangement == UIGrid.Arrangement.Vertical && grid.maxPerLine == 0))
            {
                // Row-major: with 3 per line, cells 100 by 50 and index 7, the offset is (1 * 100,
                // -2 * 50) = (100, -100). An arrangement matching neither branch keeps a zero
                // offset.
                offset = new Vector3(index % mMaxPerLine * grid.cellWidth, -(index / mMaxPerLine) * grid.cellHeight, 0f);
            }
            else if ((grid.arrangement == UIGrid.Arrangement.Vertical && grid.maxPerLine > 0) 
                || (grid.arrangement == UIGrid.Arrangement.Horizontal && grid.maxPerLine == 0))
            {
                // Column-major: with 3 per line, cells 100 by 50 and index 7, the offset is (2 *
                // 100, -7 % 3 * 50) = (200, -50), since C# applies the minus before the remainder
                // and -7 % 3 is -1.
                offset = new Vector3(index / mMaxPerLine * grid.cellWidth, -index % mMaxPerLine * grid.cellHeight, 0f);
            }
            UIWidget widget = mItemList[sourceIndex];
            widget.cachedTransform.localPosition = _firstPosition + offset;
            // Removing at one end and inserting at the other keeps mItemList in on-screen order;
            // on each pass sourceIndex again names the next widget to move.
            mItemList.RemoveAt(sourceIndex);
            mItemList.Insert(targetIndex, widget);
            // Name and UIVisitor index are both updated before ExcuteChangeEvent reads them.
            widget.name = index.ToString();
            UIVisitor movedVisitor = widget.GetComponent<UIVisitor>();
            if (movedVisitor != null)
            {
                movedVisitor.Index = index;
            }
            mMovedWidgets.Add(widget);
        }

        ExcuteChangeEvent(mMovedWidgets);
    }

    /// <summary>
    /// Buffer reused by TickUpdate and Reset to collect the widgets whose index changed in one
    /// pass.
    /// </summary>
    private List<UIWidget> mMovedWidgets = new List<UIWidget>();

    private bool isReset = false;
    /// <summary>
    /// Puts every widget back at slot i with index i, as Init laid them out, without moving the
    /// scroll view. It returns early when the widgets already cover the data: with 10 widgets and 8
    /// items, 9 &gt;= 7 so nothing moves; with 10 widgets and 50 items every widget is placed
    /// again.
    /// </summary>
    public void Reset()
    {
        // isReset keeps TickUpdate from recycling while widgets jump back to their start slots; it
        // is cleared half a second later, on disable, or at once when no widget moves.
        isReset = true;

        int targetIndex = mItemList.Count - 1;

        int baseIndex = targetIndex;

        if (baseIndex <= mStartIndex || baseIndex >= mMaxCount - 1)
        {
            scrollView.restrictWithinPanel = true;//直接拉出来
            isReset = false;
            return;
        }
        else
        {
            scrollView.restrictWithinPanel = false;
        }

        mMovedWidgets.Clear();
        for (int i = 0, imax = mItemList.Count; i < imax; ++i)
        {
            var widget = mItemList[i];
            var index = i;
            Vector3 offset = Vector3.zero;
            if ((grid.arrangement == UIGrid.Arrangement.Horizontal && grid.maxPerLine > 0)
                || (grid.arrangement == UIGrid.Arrangement.Vertical && grid.maxPerLine == 0))
            {
                offset = new Vector3(index % mMaxPerLine * grid.cellWidth, -(index / mMaxPerLine) * grid.cellHeight, 0f);
            }
            else if ((grid.arrangement == UIGrid.Arrangement.Vertical && grid.maxPerLine > 0)
                || (grid.arrangement == UIGrid.Arrangement.Horizontal && grid.maxPerLine == 0))
            {
                offset = new Vector3(index / mMaxPerLine * grid.cellWidth, -index % mMaxPerLine * grid.cellHeight, 0f);
            }
            widget.cachedTransform.localPosition = _firstPosition + offset;

            UIVisitor visitor = widget.GetComponent<UIVisitor>();
            if (visitor != null)
            {
                visitor.Index = index;
            }
            widget.name = index.ToString();
            mMovedWidgets.Add(widget);
        }

        ExcuteChangeEvent(mMovedWidgets);
        StartCoroutine(DelayResetIsReset());
    }

    /// <summary>
    /// Waits 0.5 seconds of scaled game time before recycling is allowed again.
    /// </summary>
    private IEnumerator DelayResetIsReset()
    {
        yield return new WaitForSeconds(0.5f);
        isReset = false;
    }

    /// <summary>
    /// Deactivating the GameObject stops its running coroutines, so the flag is cleared here to
    /// keep it from staying set.
    /// </summary>
    void OnDisable()
    {
        isReset = false;
    }
}
