/*
 * Shares the scene's chromatic aberration and vignette among several publishers. Each effect has
 * one holder, whose request drives the tweened Intensity, and a queue of waiting requests. A
 * publisher sets or queues a request and later releases it. Releasing tweens the intensity to 0,
 * then applies the oldest waiting request. Publishers are compared by reference, and each has at
 * most one waiting request per effect.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Visualization.Data;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Visualization.Logic
{
    /// <summary>One effect, held by one publisher at a time; the others' requests wait in order.</summary>
    public class PostProcessingEffect<T> where T : PostProcessingParams
    {
        #region Fields
        /// <summary>
        /// Waiting requests, oldest first; the holder's own request is never among them.
        /// </summary>
        private readonly List<T> _queue = new();
        /// <summary>
        /// Null while no one holds the effect, including during the fade to 0 after a release.
        /// </summary>
        private object _holder;
        private Tweener _tween;
        #endregion

        public float Intensity { get; private set; }
        /// <summary>The last request applied (the vignette's Color).</summary>
        public T Params { get; private set; }

        public void SetOrEnqueue(T p_params)
        {
            // A publisher's earlier waiting request is replaced, not kept beside the new one.
            _queue.RemoveAll(p => p.Publisher == p_params.Publisher);
            // Applied at once if it overrides, comes from the current holder, or finds the effect
            // free with no one waiting; otherwise it waits at the back. Example: A holds and B
            // requests, so B waits; A releases, and B is applied once the intensity reaches 0. A
            // request arriving during that fade also waits behind B. An override does not queue
            // the displaced holder's request.
            if (p_params.Override || p_params.Publisher == _holder || _holder == null && _queue.Count == 0) Apply(p_params);
            else _queue.Add(p_params);
        }

        /// <summary>The holder's effect tweens back to 0, then the next request starts; a waiting request is dropped.</summary>
        public void ResetOrDequeue(object p_publisher)
        {
            // This publisher's waiting request is dropped whether or not it holds the effect, and
            // a publisher that is not the holder stops here.
            _queue.RemoveAll(p => p.Publisher == p_publisher);
            if (p_publisher != _holder) return;
            _holder = null;
            // The fade to 0 reuses the released request's ease and duration, because Params still
            // holds that request.
            TweenTo(0, () =>
            {
                // Runs only if the fade completes; if an override's Apply kills the fade first,
                // the queue waits for the next release.
                if (_queue.Count == 0) return;
                T next = _queue[0];
                _queue.RemoveAt(0);
                Apply(next);
            });
        }

        private void Apply(T p_params)
        {
            _holder = p_params.Publisher;
            Params = p_params;
            // The request's OnComplete fires only if this tween finishes; a later Apply or release
            // kills the tween before that.
            TweenTo(p_params.Intensity, p_params.OnComplete);
        }

        private void TweenTo(float p_intensity, Action p_onComplete)
        {
            _tween?.Kill();
            // Starts from the current Intensity, so a new target reached mid-tween continues from
            // the value it has reached rather than jumping.
            _tween = DOTween.To(() => Intensity, p_value => Intensity = p_value, p_intensity, Params.Duration)
                .SetEase(Params.Ease).OnComplete(() => p_onComplete?.Invoke());
        }
    }

    public interface IPostProcessingSceneManager : ILogicManager<ISceneContainer>
    {
        void SetOrEnqueueChromaticAberration(ChromaticAberrationParams p_params);
        void ResetOrDequeueChromaticAberration(object p_publisher);
        void SetOrEnqueueVignette(VignetteParams p_params);
        void ResetOrDequeueVignette(object p_publisher);
    }

    /// <summary>The scene's post-processing effects.</summary>
    public class PostProcessingSceneManager : LogicManager<ISceneContainer>, IPostProcessingSceneManager
    {
        /// <summary>Read by the renderer.</summary>
        public PostProcessingEffect<ChromaticAberrationParams> ChromaticAberration { get; } = new();
        public PostProcessingEffect<VignetteParams> Vignette { get; } = new();

        public PostProcessingSceneManager(ISceneContainer p_container) : base(p_container) { }

        /// <summary>
        /// Each pair of methods forwards to one effect, and the two effects queue their requests
        /// independently.
        /// </summary>
        public void SetOrEnqueueChromaticAberration(ChromaticAberrationParams p_params) => ChromaticAberration.SetOrEnqueue(p_params);
        public void ResetOrDequeueChromaticAberration(object p_publisher) => ChromaticAberration.ResetOrDequeue(p_publisher);
        public void SetOrEnqueueVignette(VignetteParams p_params) => Vignette.SetOrEnqueue(p_params);
        public void ResetOrDequeueVignette(object p_publisher) => Vignette.ResetOrDequeue(p_publisher);
    }

    [CreateAssetMenu(menuName = "Installers/Visualization/Post Processing Scene Installer")]
    public class PostProcessingSceneInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings() => Container.Bind<IPostProcessingSceneManager>().To<PostProcessingSceneManager>().AsSingle().NonLazy();
    }
}
