using System;
using System.Collections.Generic;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Animator.Logic
{
    /// <summary>Plays animation actions one after another on the object's Animator.</summary>
    public interface IAnimatorObjectManager :
        ILogicManager<IObjectContainer>
    {
        UnityEngine.Animator Animator { get; }
        AnimationEventsReceiver Events { get; }
        /// <summary>Queues the action after the current one; ClearQueue first drops what is queued.</summary>
        void Play(AnimationActionSO p_action, AnimationPlayConfiguration p_configuration);
    }

    public class AnimatorObjectManager : LogicManager<IObjectContainer>, IAnimatorObjectManager
    {
        #region Fields
        private readonly Queue<(AnimationActionSO, PlayMode)> _queue = new Queue<(AnimationActionSO, PlayMode)>();
        private AnimationActionSO _current;
        private PlayMode _currentMode;
        private float _elapsed;
        #endregion

        public UnityEngine.Animator Animator { get; }
        public AnimationEventsReceiver Events { get; }

        /// <summary>The Animator in the object's children; its events receiver is added if missing.</summary>
        public AnimatorObjectManager(IObjectContainer p_container) : base(p_container)
        {
            Animator = Container.GameObject.GetComponentInChildren<UnityEngine.Animator>();
            Events = Animator.GetComponent<AnimationEventsReceiver>();
            if (Events == null) Events = Animator.gameObject.AddComponent<AnimationEventsReceiver>();
        }

        #region Playback
        public void Play(AnimationActionSO p_action, AnimationPlayConfiguration p_configuration)
        {
            if (p_configuration.ClearQueue) _queue.Clear();
            _queue.Enqueue((p_action, p_configuration.PlayMode));
        }

        /// <summary>A Single ends after its length; the next queued one starts when nothing or a Looping one plays.</summary>
        public void TickElement()
        {
            _elapsed += UnityEngine.Time.deltaTime;
            if (_current != null && _currentMode == PlayMode.Single && _elapsed >= _current.Length) _current = null;
            if ((_current == null || _currentMode == PlayMode.Looping) && _queue.Count > 0)
            {
                (_current, _currentMode) = _queue.Dequeue();
                _elapsed = 0f;
                Animator.Play(_current.StateName);
            }
        }
        #endregion
    }

    /// <summary>On the Animator's object: the engine calls AnimEvent by name when an animation event fires.</summary>
    public class AnimationEventsReceiver : MonoBehaviour
    {
        public event Action<string> OnAnimationEvent;

        private void AnimEvent(string p_eventName) => OnAnimationEvent?.Invoke(p_eventName);
    }

    public class AnimatorObjectInstaller : ObjectContainerInstaller
    {
        public override void Install() => new AnimatorObjectManager(Container);
    }
}
