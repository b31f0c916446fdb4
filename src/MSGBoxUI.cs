/*
 * Holds one message box at a time. CreateMsgBox stores the type, text and callbacks and shows the
 * box, replacing any box already open. OnGUI draws the box until OK or Cancel closes it.
 */
using System;
using UnityEngine;

/// <summary>
/// 消息框：显示文字和确定（或确定、取消）按钮，按下后关闭并调用对应的回调
/// </summary>
public class MSGBoxUI : MonoBehaviour
{
    public enum MSGTYPE
    {
        ONLY_OK,
        OK_CANCEL,
    }

    private bool m_show = false;
    private MSGTYPE m_type;
    private string m_content;
    private Action m_onOk;
    private Action m_onCancel;

    public void CreateMsgBox(MSGTYPE type, string content, Action onOk = null, Action onCancel = null)
    {
        m_type = type;
        m_content = content;
        m_onOk = onOk;
        m_onCancel = onCancel;
        m_show = true;
    }

    public void OnOk()
    {
        // The box is hidden before the callback runs, so a callback that opens a new box leaves
        // that new box showing.
        m_show = false;
        if (m_onOk != null)
        {
            m_onOk();
        }
    }

    public void OnCancel()
    {
        m_show = false;
        if (m_onCancel != null)
        {
            m_onCancel();
        }
    }

    void OnGUI()
    {
        if (!m_show)
        {
            return;
        }

        GUI.Label(new Rect(340, 260, 600, 100), m_content);
        if (GUI.Button(new Rect(440, 380, 160, 60), "OK"))
        {
            OnOk();
        }
        else if (m_type == MSGTYPE.OK_CANCEL && GUI.Button(new Rect(680, 380, 160, 60), "Cancel"))
        {
            OnCancel();
        }
    }
}
