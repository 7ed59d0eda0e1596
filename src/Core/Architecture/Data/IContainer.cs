using System.Collections.Generic;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// Holds logic managers (its elements) and the containers below it: the project holds scenes,
    /// a scene holds its objects.
    /// </summary>
    public interface IContainer
    {
        /// <summary>The first element that is a T, looking in the containers below too if asked; null where none.</summary>
        T GetElement<T>(bool searchInSubElements);
        IEnumerable<T> GetElements<T>(bool searchInSubElements);
        void AddElement(ILogicManager p_element);
    }

    public interface IObjectContainer : IContainer
    {
        GameObject GameObject { get; }
        ISceneContainer Scene { get; }
    }

    public interface ISceneContainer : IContainer
    {
        IProjectContainer Project { get; }
    }

    public interface IProjectContainer : IContainer
    {
        /// <summary>The container of the object marked as the player.</summary>
        IObjectContainer Player { get; }
    }
}

namespace ElleLia.Core.Data { }
