using UnityEngine;

namespace ElleLia.Core.Audio.Data
{
    /// <summary>A sound event of the sound engine, posted on the object that makes the sound.</summary>
    [CreateAssetMenu(menuName = "Audio/Audio Event")]
    public class AudioEventObjectDefinitionSO : ScriptableObject
    {
        [SerializeField] private string _eventName;

        public void Post(GameObject p_gameObject) => AkSoundEngine.PostEvent(_eventName, p_gameObject);
    }

    /// <summary>A state of a sound engine switch group (for example the surface under a footstep).</summary>
    [CreateAssetMenu(menuName = "Audio/Audio Switch")]
    public class AudioSwitchObjectDefinitionSO : ScriptableObject
    {
        [SerializeField] private string _group;
        [SerializeField] private string _state;

        public void SetValue(GameObject p_gameObject) => AkSoundEngine.SetSwitch(_group, _state, p_gameObject);
    }
}
