using UnityEngine;

namespace ElleLia.Core.Detection.Data
{
    /// <summary>Something that can be seen or heard: the transform to look at.</summary>
    public interface IDetectable
    {
        Transform DetectableTransform { get; }
    }
}
