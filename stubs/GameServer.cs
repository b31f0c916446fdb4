// Stand-in for the game server (not the real one): the other end of NetworkProxy's connection.
// It prints and keeps, in order, every message that it gets with its fields, and credits nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameServer
{
    public static readonly List<object> Received = new List<object>();

    public static void Receive(object msg, bool block, bool retry)
    {
        Received.Add(msg);
        Debug.Log("[GameServer] " + msg.GetType().Name + " " + string.Join(" ", msg.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(msg))));
    }
}
