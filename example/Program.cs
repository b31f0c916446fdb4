// The start: the host's part as the Android player plays it. It builds the first scene and runs
// the engine stand-in's player loop on the commands read from standard input:
//   <object> <method> [argument]   delivered as UnitySendMessage
//   frames N | key Escape | click <button text> | screen
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        new GameObject("SDKManager_Tencent").AddComponent<SDKManager_Tencent>();
        new GameObject("DownloadObbManager").AddComponent<DownloadObbManager>();
        Host.Frames(1);
        string line;
        while (!Host.QuitCalled && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 3);
            switch (words[0])
            {
                case "":
                    break;
                case "frames":
                    Host.Frames(int.Parse(words[1]));
                    break;
                case "key":
                    Host.PressKey(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "click":
                    Host.Click(line.Trim().Substring("click".Length).Trim());
                    break;
                case "screen":
                    foreach (string label in Host.Labels) Console.WriteLine("[screen] " + label);
                    break;
                default:
                    Host.SendMessage(words[0], words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : null);
                    break;
            }
        }
    }
}
