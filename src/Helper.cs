/*
 * Shows an OK/Cancel box whose text is looked up by number. The first call reads the Message
 * resource into a static dictionary that later calls reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Helper
{
    private static Dictionary<int, string> ms_messages;

    /// <summary>
    /// 显示确定、取消消息框，文字取自消息表（Resources/Message.txt：编号、制表符、文字）
    /// </summary>
    public static void ShowOpMsgWithOkAndCancel(int msgId, Action onOk)
    {
        if (ms_messages == null)
        {
            ms_messages = new Dictionary<int, string>();
            foreach (string line in Resources.Load<TextAsset>("Message").text.Split('\n'))
            {
                string[] cols = line.Split('\t');
                // Only lines with exactly one tab are kept. A repeated number keeps its last text,
                // and a non-numeric first column makes int.Parse throw.
                if (cols.Length == 2)
                {
                    ms_messages[int.Parse(cols[0])] = cols[1];
                }
            }
        }

        string text;
        // An unknown msgId leaves text null, and the box still opens.
        ms_messages.TryGetValue(msgId, out text);
        ComponentSingleton<MSGBoxUI>.Ins.CreateMsgBox(MSGBoxUI.MSGTYPE.OK_CANCEL, text, onOk);
    }
}
