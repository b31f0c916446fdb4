// Replacement for the NGUI toolkit (own code, not NGUI): a grid that places its active children in
// cells, and the spring that moves an object toward a target.
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    bool mReposition;

    public bool repositionNow
    {
        set
        {
            if (value) (mReposition, enabled) = (true, true);
        }
    }

    void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    /// <summary>Children in order, maxPerLine to a line (0: one line); Vertical swaps the axes.</summary>
    public void Reposition()
    {
        mReposition = false;
        int i = 0;
        for (int c = 0; c < transform.childCount; c++)
        {
            Transform t = transform.GetChild(c);
            if (hideInactive && !t.gameObject.activeInHierarchy) continue;
            int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
                : new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
            i++;
        }
    }
}

public class SpringPosition : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    /// <summary>Moves go toward pos each frame, a strength-weighted step, then snaps onto it.</summary>
    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>() ?? go.AddComponent<SpringPosition>();
        (sp.target, sp.strength, sp.enabled) = (pos, strength, true);
        return sp;
    }

    void Update()
    {
        Transform t = transform;
        t.localPosition = Vector3.Lerp(t.localPosition, target, strength * Time.deltaTime);
        if ((target - t.localPosition).magnitude < 0.5f)
        {
            t.localPosition = target;
            enabled = false;
        }
    }
}
