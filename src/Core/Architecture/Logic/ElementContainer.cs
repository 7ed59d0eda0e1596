/*
 * Keeps a tree of containers, the project above its scenes and each scene above its objects, with
 * every container holding its logic managers in the order they were registered. The SceneContainer
 * and ObjectContainer constructors link each new container into its parent's list of
 * sub-containers, and a new scene also becomes the project's CurrentScene. Lookups go through a
 * container's own elements first and then, if asked, down through its sub-containers depth first.
 * The life-cycle calls reach only a container's own elements, so each level has its own
 * engine-side installer to drive them.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.Core.Architecture.Logic
{
    /// <summary>
    /// Elements in the order they were registered, the containers below this one, and the life cycle
    /// that the engine-side installers drive.
    /// </summary>
    public class ElementContainer : IContainer
    {
        #region Fields
        /// <summary>
        /// Registration order is kept, so lookups and life-cycle calls both follow the order in
        /// which managers were built.
        /// </summary>
        private readonly List<ILogicManager> _elements = new List<ILogicManager>();
        private readonly List<ElementContainer> _subContainers = new List<ElementContainer>();
        #endregion

        #region Elements
        public void AddElement(ILogicManager p_element) => _elements.Add(p_element);

        public T GetElement<T>(bool searchInSubElements) => GetElements<T>(searchInSubElements).FirstOrDefault();

        public IEnumerable<T> GetElements<T>(bool searchInSubElements)
        {
            IEnumerable<T> own = _elements.OfType<T>();
            // Sub-containers are copied before the recursion, so a container added while the
            // result is being enumerated does not break it; for example, a scene asked for type T
            // yields its own Ts first, then those of each object in the order the objects were
            // linked.
            return searchInSubElements ? own.Concat(_subContainers.ToArray().SelectMany(c => c.GetElements<T>(true))) : own;
        }

        internal void AddSubContainer(ElementContainer p_container) => _subContainers.Add(p_container);
        #endregion

        #region Life Cycle
        /// <summary>
        /// Each call walks a copy, so an element built during the loop is registered without
        /// breaking the enumeration but is not called until the next pass.
        /// </summary>
        public void InitializeElements() { foreach (ILogicManager element in _elements.ToArray()) element.InitializeElement(); }
        public void TickElements() { foreach (ILogicManager element in _elements.ToArray()) element.TickElement(); }
        public void LateTickElements() { foreach (ILogicManager element in _elements.ToArray()) element.LateTickElement(); }
        public void DisposeElements() { foreach (ILogicManager element in _elements.ToArray()) element.DisposeElement(); }
        #endregion
    }

    /// <summary>The game's top container: project elements, the loaded scene and the player's object.</summary>
    public class ProjectContainer : ElementContainer, IProjectContainer
    {
        /// <summary>The project made last, as the engine keeps one project context.</summary>
        public static ProjectContainer Instance { get; private set; }
        public IObjectContainer Player { get; set; }
        public SceneContainer CurrentScene { get; internal set; }

        /// <summary>
        /// The newest project replaces Instance; ObjectInstaller and SceneContainerInstaller reach
        /// the project through it.
        /// </summary>
        public ProjectContainer() { Instance = this; }
    }

    public class SceneContainer : ElementContainer, ISceneContainer
    {
        public IProjectContainer Project { get; }

        public SceneContainer(ProjectContainer p_project)
        {
            Project = p_project;
            // Linking itself here lets a project-level GetElement with searchInSubElements find
            // this scene's elements.
            p_project.AddSubContainer(this);
            // The newest scene becomes current, and ObjectInstaller places each new object
            // container under it.
            p_project.CurrentScene = this;
        }
    }

    public class ObjectContainer : ElementContainer, IObjectContainer
    {
        public GameObject GameObject { get; }
        public ISceneContainer Scene { get; }

        public ObjectContainer(GameObject p_gameObject, SceneContainer p_scene)
        {
            GameObject = p_gameObject;
            Scene = p_scene;
            // Each object must be built after its scene, as it joins that scene's sub-containers
            // at this point.
            p_scene.AddSubContainer(this);
        }
    }
}
