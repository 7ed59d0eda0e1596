// Plain stand-in for the Unity engine's Animator: parameters and the state last played, no clips.
// Not the engine; see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        /// <summary>The state last played, for the host to show.</summary>
        public string currentStateName { get; private set; }

        public void SetFloat(string p_name, float p_value) => _floats[p_name] = p_value;
        public float GetFloat(string p_name) => _floats.TryGetValue(p_name, out float value) ? value : 0f;
        public void Play(string p_stateName) => currentStateName = p_stateName;
    }
}
