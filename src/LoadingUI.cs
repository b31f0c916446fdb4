/*
 * Shows, while visible, a bottom-of-screen caption with a percentage. Show, Hide and the setters
 * only change fields that OnGUI reads on each GUI pass.
 */
using UnityEngine;

/// <summary>
/// 加载界面：显示期间绘制加载文字和进度
/// </summary>
public class LoadingUI : MonoBehaviour
{
    private bool m_show = false;
    private float m_progress = 0f;
    private string m_text = string.Empty;

    public void Show()
    {
        m_show = true;
    }

    public void Hide(bool immediately)
    {
        m_show = false;
    }

    public void resetPreloadState()
    {
        m_progress = 0f;
        m_text = string.Empty;
    }

    public void forceSetLoadingText(float progress, string text)
    {
        m_progress = progress;
        m_text = text;
    }

    void OnGUI()
    {
        if (m_show)
        {
            // The percentage is truncated, so a progress of 0.999 shows 99% and 1 shows 100%.
            GUI.Label(new Rect(0, Screen.height - 50, Screen.width, 50), m_text + " " + (int)(m_progress * 100) + "%");
        }
    }
}
