/*
 * Forwards messages and exceptions directly to Unity's Debug log.
 */
using System;
using UnityEngine;

public class Logger
{
    public static bool ms_bEnabled = true;

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogException(Exception e)
    {
        Debug.LogException(e);
    }
}
