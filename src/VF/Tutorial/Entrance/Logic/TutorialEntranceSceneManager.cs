/*
 * Times the tutorial's entrance animation. Play raises OnAnimationStarted and starts a timer.
 * TickElement, called each frame, raises OnAnimationEnded once the accumulated frame time reaches
 * the duration set in the installer.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Tutorial.Entrance.Logic
{
    public interface ITutorialEntranceSceneManager : ILogicManager<ISceneContainer>
    {
        event Action OnAnimationStarted;
        event Action OnAnimationEnded;
        void Play();
    }

    /// <summary>Plays the tutorial's entrance: started on Play, ended after the animation's duration.</summary>
    public class TutorialEntranceSceneManager : LogicManager<ISceneContainer>, ITutorialEntranceSceneManager
    {
        #region Fields
        private readonly float _duration;
        private float _timer;
        private bool _playing;
        #endregion

        public event Action OnAnimationStarted;
        public event Action OnAnimationEnded;

        public TutorialEntranceSceneManager(ISceneContainer p_container, float p_duration) : base(p_container) => _duration = p_duration;

        public void Play()
        {
            // Calling Play while already playing restarts the count and raises OnAnimationStarted
            // again, with only one end still to come.
            _timer = 0;
            _playing = true;
            OnAnimationStarted?.Invoke();
        }

        public void TickElement()
        {
            // The timer grows only while playing, using Time.deltaTime, so it follows Unity's time
            // scale. The end test is >=: with a duration of 2 and frames of 0.5 s, the fourth tick
            // reaches 2.0 and ends the run. A duration of 0 or less ends on the first tick after
            // Play.
            if (!_playing || (_timer += Time.deltaTime) < _duration) return;
            // Cleared before the event is raised, so a listener that calls Play starts a fresh run
            // that is not cancelled here.
            _playing = false;
            OnAnimationEnded?.Invoke();
        }
    }

    [CreateAssetMenu(menuName = "Installers/Tutorial/Tutorial Entrance Scene Installer")]
    public class TutorialEntranceSceneInstallerSO : ScriptableObjectInstaller
    {
        /// <summary>Seconds the entrance animation lasts.</summary>
        [SerializeField] private float _animationDuration;

        public override void InstallBindings() => Container.Bind<ITutorialEntranceSceneManager>().To<TutorialEntranceSceneManager>().AsSingle().WithArguments(_animationDuration).NonLazy();
    }
}
