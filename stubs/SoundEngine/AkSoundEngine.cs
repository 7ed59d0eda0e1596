// Plain stand-in for the Wwise sound engine, a device this build cannot have: it only records
// the switches set and the events posted. Not the sound engine; see README.md.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    /// <summary>An event posted on an object, with that object's switch values at the time.</summary>
    public record PostedEvent(string EventName, string ObjectName, IReadOnlyDictionary<string, string> Switches);

    private static readonly Dictionary<GameObject, Dictionary<string, string>> _switches = new Dictionary<GameObject, Dictionary<string, string>>();
    private static readonly List<PostedEvent> _posted = new List<PostedEvent>();

    public static IReadOnlyList<PostedEvent> Posted => _posted;

    public static void SetSwitch(string p_group, string p_state, GameObject p_object) => Switches(p_object)[p_group] = p_state;

    public static void PostEvent(string p_eventName, GameObject p_object) =>
        _posted.Add(new PostedEvent(p_eventName, p_object.name, new Dictionary<string, string>(Switches(p_object))));

    public static void Reset()
    {
        _switches.Clear();
        _posted.Clear();
    }

    private static Dictionary<string, string> Switches(GameObject p_object) =>
        _switches.TryGetValue(p_object, out var switches) ? switches : _switches[p_object] = new Dictionary<string, string>();
}
