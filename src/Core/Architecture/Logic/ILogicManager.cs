using ElleLia.Core.Architecture.Data;

namespace ElleLia.Core.Architecture.Logic
{
    /// <summary>
    /// An element of a container. Containers drive its life cycle through these members: initialize
    /// once after every installer ran, tick every frame, late-tick after, dispose when it goes.
    /// </summary>
    public interface ILogicManager
    {
        void InitializeElement() { }
        void TickElement() { }
        void LateTickElement() { }
        void DisposeElement() { }
    }

    public interface ILogicManager<out T> : ILogicManager
        where T : IContainer
    {
        T Container { get; }
    }

    /// <summary>
    /// Base of every manager: building one registers it as an element of its container, which is how
    /// others find it with GetElement.
    /// </summary>
    public abstract class LogicManager<T> : ILogicManager<T>
        where T : IContainer
    {
        public T Container { get; }

        protected LogicManager(T p_container)
        {
            Container = p_container;
            Container.AddElement(this);
        }
    }
}
