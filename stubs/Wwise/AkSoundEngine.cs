// Stand-in for the Wwise sound engine: posting an event logs it and records it; no audio is played.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    // What was posted, for reading (stand-in only).
    public static readonly List<(string eventName, GameObject gameObject)> postedEvents = new List<(string, GameObject)>();
    private static uint nextPlayingId = 1;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        postedEvents.Add((eventName, gameObject));
        Debug.Log("Sound: " + eventName + " on " + (gameObject ? gameObject.name : "nothing"));
        return nextPlayingId++;
    }

    // Wwise's short ID of a name: 32-bit FNV-1 of the lower-case name.
    public static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (char c in name.ToLowerInvariant()) hash = (hash * 16777619) ^ (byte)c;
        return hash;
    }
}

public class AkEvent : MonoBehaviour
{
    public AK.Wwise.Event data;
}

namespace AK.Wwise
{
    public class Event { public string Name; }
}
