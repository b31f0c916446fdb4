/*
 * Tests four NGUI extensions. UIGridEx places children around empty cells and sorts them.
 * UICycleScroll binds a small pool of rows to data indexes while a scroll view is dragged.
 * UIPicNumLogic shows a number as digit sprites. UIFace puts sprites into label text where escapes
 * stand. Each builder starts a new scene and builds a hierarchy, and the first Host.Frames call
 * lets Start run. The shared statics sv and bound carry one scroll setup from Cycle into Shown and
 * Drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using A = UIGrid.Arrangement;
using N = UIPicNumLogic.NumShowType;
using P = UIWidget.Pivot;

public class UiTests
{
    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Go(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        return go;
    }

    static (float, float) XY(Component c) => (c.transform.localPosition.x, c.transform.localPosition.y);

    /// <summary>
    /// Cells are 10 wide and 20 high, every child widget is 10 wide, and emptyIndex lists the cell
    /// indexes to skip.
    /// </summary>
    static UIGridEx GridEx(int perLine, int[] empty, params string[] names)
    {
        Support.NewScene();
        var g = Go("grid", Go("panel")).AddComponent<UIGridEx>();
        (g.maxPerLine, g.emptyIndex, g.cellWidth, g.cellHeight) = (perLine, empty, 10, 20);
        foreach (var n in names) Go(n, g.gameObject).AddComponent<UIWidget>().width = 10;
        return g;
    }

    /// <summary>
    /// Gives the names in reading order: from the top row down, and left to right within each row.
    /// </summary>
    static string Order(UIGridEx g) => string.Join(",", Enumerable.Range(0, g.transform.childCount).Select(g.transform.GetChild)
        .OrderBy(t => -t.localPosition.y).ThenBy(t => t.localPosition.x).Select(t => t.name));

    [Fact]
    public void GridEx_StartPlacesChildrenAroundEmptyCellsInIndexOrder()
    {
        var g = GridEx(4, new[] { 6 }, "1", "2", "3", "4", "10", "9");
        g.sorted = true;
        Host.Frames(1);
        Assert.Equal((0f, -20f), XY(g.transform.GetChild(5)));
        // Children 1 to 4 fill cells 0 to 3, so 9 lands in cell 4 at (0, -20) and 10 moves on to
        // cell 6 at (20, -20). The 9 comes before the 10, which is numeric order.
        Assert.Equal((20f, -20f), XY(g.transform.GetChild(4)));
    }

    [Theory]
    [InlineData(A.Horizontal, 4, 20f, -20f)]
    [InlineData(A.Vertical, 4, 10f, -40f)]
    [InlineData(A.Horizontal, 0, 60f, 0f)]
    [InlineData(A.Vertical, 0, 0f, -120f)]
    public void GridEx_SkipsEmptyCellOnEitherArrangement(A arrangement, int perLine, float x, float y)
    {
        var g = GridEx(perLine, new[] { 6 }, "a", "b", "c", "d", "e", "f");
        g.arrangement = (UIGridEx.Arrangement)arrangement;
        Host.Frames(1);
        // The children a to e fill cells 0 to 4, and f, the sixth child, moves on to cell 6. On
        // Horizontal with 4 per line that cell is (6%4*10, -(6/4)*20) = (20, -20). On Vertical it
        // is (6/4*10, -(6%4)*20) = (10, -40). With 0 per line, all cells form one row or one
        // column.
        Assert.Equal((x, y), XY(g.transform.GetChild(5)));
    }

    [Theory]
    [InlineData(false, true, "9,x,10", "9,x,10")]
    [InlineData(true, false, "9,x,10", "10,9,x")]
    [InlineData(true, true, "9,x,10", "9,10,x")]
    [InlineData(true, true, "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,1", "1,a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q")]
    public void GridEx_SortsByNameOrIndex(bool sorted, bool byIndex, string names, string order)
    {
        var g = GridEx(0, new int[0], names.Split(','));
        (g.sorted, g.sortedByIndex) = (sorted, byIndex);
        Host.Frames(1);
        // Ordering by index puts names that read as numbers first, in numeric order. Sorting by
        // name alone uses string order, so "10" comes before "9".
        Assert.Equal(order, Order(g));
    }

    [Fact]
    public void GridEx_RepositionNowSpringsActiveChildrenAfterASnappedStart()
    {
        var g = GridEx(0, new int[0], "a", "b", "c");
        g.animateSmoothly = true;
        Host.Frames(1);
        // The first layout snaps into place even though animateSmoothly is set.
        Assert.Equal((20f, 0f), XY(g.transform.GetChild(2)));
        g.transform.GetChild(0).gameObject.SetActive(false);
        g.repositionNow = true;
        Host.Frames(3);
        var c = g.transform.GetChild(2);
        // Once child 0 is hidden, the inactive child is skipped, and c springs from 20 toward 10
        // instead of jumping there.
        Assert.InRange(c.localPosition.x, 10.5f, 19.5f);
        Host.Frames(60);
        Assert.Equal((10f, 0f), XY(c));
        Assert.Equal((0f, 0f), XY(g.transform.GetChild(1)));
    }

    [Theory]
    [InlineData(true, 25f)]
    [InlineData(false, 50f)]
    public void GridEx_AutoShowInPanelPullsTheGridIntoTheClip(bool show, float x)
    {
        var g = GridEx(0, new int[0], "a", "b", "c", "d");
        g.transform.parent.gameObject.AddComponent<UIPanel>().baseClipRegion = new Rect(-40, -20, 100, 40);
        (g.autoShowInPanel, g.transform.localPosition) = (show, new Vector3(50, 0));
        Host.Frames(1);
        // The clip spans x from -40 to 60. At 25 the grid's right edge sits on 60 if its cells
        // span -5 to 35, and without autoShowInPanel the grid stays at 50.
        Assert.Equal((x, 0f), XY(g));
    }

    static UIScrollView sv;
    static Dictionary<UIWidget, int> bound;

    /// <summary>
    /// The clip spans x from -50 to 450 and y from -450 to 50, so five 100-unit cells fit along
    /// each axis. Init gets 8 pool rows per cell across a line and 100 data items. Its bind
    /// callback records each widget's index and gives labels a face escape.
    /// </summary>
    static UICycleScroll Cycle(bool visitor, A arrangement, int perLine, bool faces = false)
    {
        Support.NewScene();
        var s = Go("sv", Go("root"));
        (sv = s.AddComponent<UIScrollView>()).GetComponent<UIPanel>().baseClipRegion = new Rect(-50, -450, 500, 500);
        var grid = Go("grid", s).AddComponent<UIGrid>();
        (grid.arrangement, grid.maxPerLine, grid.cellWidth, grid.cellHeight) = (arrangement, perLine, 100, 100);
        var tpl = Go("tpl", grid.gameObject);
        if (faces) tpl.AddComponent<UIFace>();
        else tpl.AddComponent<UIWidget>();
        if (visitor) tpl.AddComponent<UIVisitor>();
        var cs = grid.gameObject.AddComponent<UICycleScroll>();
        bound = new Dictionary<UIWidget, int>();
        Host.Frames(1);
        cs.Init(null, 8 * Math.Max(perLine, 1), 100, (w, i) => { bound[w] = i; if (w is UILabel l) l.text = i + @"\ue001"; }, null);
        return cs;
    }

    /// <summary>
    /// Keeps the visible widgets whose parent's parent is the scroll view, so only pooled rows
    /// under the grid count. Each row must sit at the cell for its index: row-major with m = 3 puts
    /// index 7 at (100, -200). The indexes must also form one unbroken run.
    /// </summary>
    static List<int> Shown(bool rowMajor, int m)
    {
        var shown = sv.GetComponentsInChildren<UIWidget>().Where(w => w.isVisible && w.transform.parent.parent == sv.transform).ToList();
        foreach (var w in shown) { int i = bound[w]; Assert.Equal(rowMajor ? (i % m * 100f, -(i / m) * 100f) : (i / m * 100f, -(i % m) * 100f), XY(w)); }
        var idx = shown.Select(w => bound[w]).OrderBy(i => i).ToList();
        Assert.Equal(Enumerable.Range(idx[0], idx.Count), idx);
        return idx;
    }

    /// <summary>
    /// After each drag step, the shown rows are checked again.
    /// </summary>
    static List<int> Drag(int steps, float dx, float dy, bool rowMajor, int m)
    {
        List<int> idx = null;
        for (int k = 0; k < steps; k++) { sv.Drag(new Vector3(dx, dy)); idx = Shown(rowMajor, m); }
        return idx;
    }

    [Theory]
    [InlineData(true, A.Vertical, 0)]
    [InlineData(false, A.Vertical, 0)]
    [InlineData(false, A.Horizontal, 3)]
    [InlineData(false, A.Horizontal, 0)]
    [InlineData(true, A.Vertical, 3)]
    public void CycleScroll_BindsShownRowsAndStopsAtBothEnds(bool visitor, A arrangement, int perLine)
    {
        Cycle(visitor, arrangement, perLine);
        // lines = ceil(100 / m), so m = 3 gives 34.
        int m = Math.Max(perLine, 1), lines = (100 + m - 1) / m;
        // Rows run downward when Horizontal has a per-line limit or Vertical has none, and the
        // drag is then upward. Otherwise the drag goes left.
        bool rowMajor = (arrangement == A.Horizontal) == (perLine > 0);
        // end counts the 50-unit steps until the last line meets the far clip edge. With m = 1
        // that is (9900 - 400) / 50 = 190 steps, so the view stops at (0, 9500). Dragging lines *
        // 3 steps goes well past this, which tests the stop.
        float dx = rowMajor ? 0 : -50, dy = rowMajor ? 50 : 0, end = ((lines - 1) * 100 - 400) / 50f;
        Assert.Equal(0, Shown(rowMajor, m)[0]);
        Assert.Equal(99, Drag(lines * 3, dx, dy, rowMajor, m).Last());
        Assert.Equal((dx * end, dy * end), XY(sv));
        Assert.Equal(0, Drag(lines * 3, -dx, -dy, rowMajor, m)[0]);
        Assert.Equal((0f, 0f), XY(sv));
    }

    [Fact]
    public void CycleScroll_ChangeDataCountHidesRowsPastTheCount()
    {
        var cs = Cycle(true, A.Vertical, 0);
        Drag(80, 0, 50, true, 1);
        cs.ChangeDataCount(42);
        // After 80 steps, rows bound past index 41 are hidden according to their UIVisitor.Index,
        // and a count of 100 shows them again.
        Assert.Contains(bound.Keys, w => !w.gameObject.activeSelf);
        Assert.All(bound.Keys, w => Assert.Equal(w.GetComponent<UIVisitor>().Index < 42, w.gameObject.activeSelf));
        cs.ChangeDataCount(100);
        Assert.All(bound.Keys, w => Assert.True(w.gameObject.activeSelf));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CycleScroll_ResetBindsThePoolFromTheStartAgain(bool visitor)
    {
        var cs = Cycle(visitor, A.Vertical, 0);
        Drag(80, 0, 50, true, 1);
        cs.Reset();
        sv.ResetPosition();
        // After Reset and ResetPosition, the five rows that fit show indexes 0 to 4.
        Assert.Equal(Enumerable.Range(0, 5), Shown(true, 1));
        Host.Frames(31);
        Assert.Equal(99, Drag(300, 0, 50, true, 1).Last());
        cs.ChangeDataCount(8);
        cs.Reset();
        cs.ChangeDataCount(100);
        // This time the position was not reset, so the view is still near the end, and dragging
        // back down must return to index 0.
        Assert.Equal(0, Drag(300, 0, -50, true, 1)[0]);
    }

    [Fact]
    public void CycleScroll_InitWithNoTemplateDoesNothing()
    {
        Support.NewScene();
        var grid = Go("grid", Go("sv", Go("root")));
        grid.transform.parent.gameObject.AddComponent<UIScrollView>();
        grid.AddComponent<UICycleScroll>().Init(null, 8, 100, null, null);
        // Without a template child, Init creates no rows.
        Assert.Equal(0, grid.transform.childCount);
    }

    [Fact]
    public void CycleScroll_InitAgainAfterScrollingBindsVisitorRowsFromTheStart()
    {
        var cs = Cycle(true, A.Horizontal, 2);
        Drag(20, 0, 50, true, 2);
        // A second Init with 30 items starts binding from 0 again. With 2 per line the last index,
        // 29, is reached.
        cs.Init(null, 16, 30, (w, i) => bound[w] = i, null);
        Assert.Equal(0, Shown(true, 2)[0]);
        Assert.Equal(29, Drag(45, 0, 50, true, 2).Last());
    }

    static UIPicNumLogic PicNum(N type)
    {
        Support.NewScene();
        var root = Go("root");
        var grid = Go("num", root);
        var t = grid.AddComponent<UITableEX>();
        t.cellWidth = 30;
        (t.itemTemplate = Go("tpl", grid)).AddComponent<UISprite>();
        t.itemTemplate.SetActive(false);
        var pic = root.AddComponent<UIPicNumLogic>();
        (pic.mUINumGrid, pic.mUITableEX, pic.mshowType) = (t, t, type);
        return pic;
    }

    static string Show(UIPicNumLogic pic, int n)
    {
        pic.RefreshNumList(n);
        Host.Frames(1);
        // Joins the sprite names of enabled digits from left to right.
        return string.Join("", pic.NumPicList.Where(s => s.enabled).OrderBy(s => s.transform.localPosition.x).Select(s => s.spriteName));
    }

    [Theory]
    [InlineData(N.Center, -30f)]
    [InlineData(N.Left, 0f)]
    [InlineData(N.Right, -60f)]
    public void PicNum_ShowsDigitSpritesAligned(N type, float x)
    {
        var pic = PicNum(type);
        Assert.Equal("305", Show(pic, 305));
        // The three digits sit at 0, 30 and 60. Center shifts the grid by -30, Right by -60, and
        // Left not at all.
        Assert.Equal(x, pic.mUINumGrid.transform.localPosition.x);
        Assert.Equal("7", Show(pic, 7));
        // Digits beyond the needed count are disabled, not removed.
        Assert.Equal(new[] { true, false, false }, pic.NumPicList.Select(s => s.enabled));
        Assert.Equal(0f, pic.mUINumGrid.transform.localPosition.x);
    }

    [Fact]
    public void PicNum_LongerNumberReenablesSpareSpritesAndAddsMore()
    {
        var pic = PicNum(N.Right);
        Show(pic, 305);
        Show(pic, 7);
        Assert.Equal("1234", Show(pic, 1234));
        Assert.Equal(4, pic.NumPicList.Count);
        // Two sprites are enabled again and one is added. Right alignment then shifts the grid by
        // -(4 - 1) * 30 = -90.
        Assert.Equal(-90f, pic.mUINumGrid.transform.localPosition.x);
    }

    static UILabel Label(P pivot, bool faceAtlas = true)
    {
        Support.NewScene();
        var label = Go("label").AddComponent<UILabel>();
        label.pivot = pivot;
        var face = label.gameObject.AddComponent<UIFace>();
        if (faceAtlas) face.m_faceAtlas = Go("faces").AddComponent<UIAtlas>();
        (NGUIText.useSymbols, NGUIText.symbols) = (true, new List<BMSymbol> { new BMSymbol { sequence = ":)", advance = 20 } });
        return label;
    }

    static string Faces(UILabel l, Func<UISprite, string> f) => string.Join(" ", l.GetComponentsInChildren<UISprite>().Select(f));

    [Fact]
    public void Face_PutsASpriteAtEachEscapeAfterTheText()
    {
        var label = Label(P.Center);
        label.text = @"a\ue001b\ue002";
        // The escapes are literal backslash text. The numbers fit 8-unit glyphs and 16-unit faces:
        // "a", face, "b", face is 48 wide, centered from -24, so the faces sit at -16 and 8. The
        // first escape draws from ItemAtlas and the second from the face atlas.
        Assert.Equal("item_gold@ItemAtlas(-16.0, 0.0, 0.0) ue002@faces(8.0, 0.0, 0.0)", Faces(label, s => $"{s.spriteName}@{s.atlas.name}{s.transform.localPosition}"));
        label.text = "c";
        // Text without escapes leaves the label with no sprites.
        Assert.Equal(0, label.transform.childCount);
    }

    [Fact]
    public void Face_EachPooledRowLabelKeepsItsOwnFaces()
    {
        Cycle(false, A.Vertical, 0, true);
        Drag(40, 0, 50, true, 1);
        Assert.Equal(0, sv.transform.GetChild(0).GetChild(0).childCount);
        // The grid's first child has no sprites, and each label keeps exactly one item_gold sprite
        // after pooled rows are bound again.
        Assert.All(sv.GetComponentsInChildren<UILabel>(), l => Assert.Equal("item_gold", Assert.Single(l.GetComponentsInChildren<UISprite>()).name));
    }

    [Theory]
    [InlineData(P.TopLeft, "(8.0, 0.0, 0.0) (8.0, -16.0, 0.0)")]
    [InlineData(P.Center, "(-4.0, 8.0, 0.0) (-4.0, -8.0, 0.0)")]
    [InlineData(P.BottomRight, "(-16.0, 16.0, 0.0) (-16.0, 0.0, 0.0)")]
    public void Face_PlacesFacesOnEachLineForThePivot(P pivot, string places)
    {
        var label = Label(pivot);
        label.text = @"a\ue001" + "\n" + @"b\ue002";
        // Lines are 16 high. Each line "a" + face is 24 wide, so Center starts it at -12 and puts
        // the face at -4, and BottomRight starts it at -24.
        Assert.Equal(places, Faces(label, s => s.transform.localPosition.ToString()));
    }

    [Theory]
    [InlineData(@"[ff0000]a[-]\ue101", true, "item_diamond@(8.0, 0.0, 0.0)")]
    [InlineData(@"a\ue00xb\ue002", true, "ue002@(64.0, 0.0, 0.0)")]
    [InlineData(@"a\ue002b\ue00", true, "ue002@(8.0, 0.0, 0.0)")]
    [InlineData(@"a\ue002b\ue001", false, "item_gold@(32.0, 0.0, 0.0)")]
    [InlineData(@"a:)b\ue002", true, "ue002@(36.0, 0.0, 0.0)")]
    public void Face_ParsesOnlyWholeEscapes(string text, bool faceAtlas, string faces)
    {
        var label = Label(P.TopLeft, faceAtlas);
        label.text = text;
        // Colour markup adds no width. A malformed or cut-off escape gets no sprite, and the
        // malformed one counts as eight glyphs, so it reaches 64. Without a face atlas the second
        // escape still takes 16 units, so 8 + 16 + 8 = 32. The symbol ":)" advances by 20, so 8 +
        // 20 + 8 = 36.
        Assert.Equal(faces, Faces(label, s => s.spriteName + "@" + s.transform.localPosition));
    }
}
