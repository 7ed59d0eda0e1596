using System;
using DG.Tweening;
using UnityEngine;

namespace ElleLia.VF.Visualization.Data
{
    /// <summary>A publisher's request to tween an effect to an intensity; Override takes the effect from another publisher.</summary>
    public abstract class PostProcessingParams
    {
        public bool Override;
        public Ease Ease;
        public float Duration;
        public float Intensity;
        public object Publisher;
        /// <summary>Called when the intensity is reached.</summary>
        public Action OnComplete;
    }

    public class ChromaticAberrationParams : PostProcessingParams { }

    public class VignetteParams : PostProcessingParams
    {
        public Color Color;
    }
}
