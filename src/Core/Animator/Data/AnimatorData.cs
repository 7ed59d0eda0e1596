using UnityEngine;

namespace ElleLia.Core.Animator.Data
{
    /// <summary>Single: once. Looping: until something is queued after it.</summary>
    public enum PlayMode
    {
        Single,
        Looping
    }

    public struct AnimationPlayConfiguration
    {
        public PlayMode PlayMode;
        public bool ClearQueue;
    }

    /// <summary>An animation to play: the Animator state and its length in seconds.</summary>
    [CreateAssetMenu(fileName = "Animation_Action", menuName = "Animator/Animation Action")]
    public class AnimationActionSO : ScriptableObject
    {
        [SerializeField] private string _stateName;
        [SerializeField, Min(0f)] private float _length;

        public string StateName => _stateName;
        public float Length => _length;
    }

    /// <summary>An animation event's name.</summary>
    [CreateAssetMenu(fileName = "Animation_Event", menuName = "Animator/Animation Event")]
    public class AnimationEventDefinitionSO : ScriptableObject
    {
        [SerializeField] private string _name;

        public string Name => _name;
    }

    /// <summary>Ground speeds the walk, run and sprint animations are made for.</summary>
    [CreateAssetMenu(fileName = "Locomotion_Animations", menuName = "Animator/Locomotion Animations Data")]
    public class LocomotionAnimationsDataSO : ScriptableObject
    {
        [SerializeField] private float _walkAnimSpeed;
        [SerializeField] private float _runAnimSpeed;
        [SerializeField] private float _sprintAnimSpeed;

        public float WalkAnimSpeed => _walkAnimSpeed;
        public float RunAnimSpeed => _runAnimSpeed;
        public float SprintAnimSpeed => _sprintAnimSpeed;
    }
}
