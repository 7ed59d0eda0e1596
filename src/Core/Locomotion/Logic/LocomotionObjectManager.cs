/*
 * Gives moving objects a shared base: it finds the object's animator manager when the container
 * initializes, then forwards ticks and disposal to virtual hooks that subclasses override. The
 * names of the Animator's speed parameters are kept here for subclasses to use. LateTickElement is
 * left to the interface's empty default.
 */
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;

namespace ElleLia.Core.Locomotion.Data { }

namespace ElleLia.Core.Locomotion.Logic
{
    public interface ILocomotionObjectManager :
        ILogicManager<IObjectContainer>,
        IDetectable
    {
        bool IsGrounded { get; }
        bool IsMoving { get; }
    }

    /// <summary>Base of moving objects: finds the animator manager, hands the life cycle to OnInitialize/OnTick/OnDispose.</summary>
    public abstract class LocomotionObjectManager : LogicManager<IObjectContainer>, ILogicManager
    {
        #region Animator Parameters
        /// <summary>
        /// Names of Animator float parameters that subclasses set, for example SpeedZ, which the
        /// example host prints from the player's Animator.
        /// </summary>
        protected const string K_SURFACE_SPEED = "SurfaceSpeed";
        protected const string K_SPEED_Z = "SpeedZ";
        protected const string K_SPEED_X = "SpeedX";
        protected const string K_SPEED_Y = "SpeedY";
        #endregion

        /// <summary>
        /// Stays null until InitializeElement runs, and also stays null if no animator manager is
        /// registered in the object's container or below it.
        /// </summary>
        protected IAnimatorObjectManager AnimatorManager { get; private set; }

        public abstract bool IsGrounded { get; }
        public abstract bool IsMoving { get; }

        protected LocomotionObjectManager(IObjectContainer p_container) : base(p_container) { }

        #region Life Cycle
        /// <summary>
        /// Because the class lists ILogicManager again, these public methods implement its members,
        /// so the container's calls reach them and not the interface's empty defaults.
        /// </summary>
        public void InitializeElement()
        {
            // The lookup runs at initialize and not in the constructor, because installers on the
            // same object may register the animator manager after this one.
            AnimatorManager = Container.GetElement<IAnimatorObjectManager>(true);
            OnInitialize();
        }

        public void TickElement() => OnTick();
        public void DisposeElement() => OnDispose();

        protected virtual void OnInitialize() { }
        protected virtual void OnTick() { }
        protected virtual void OnDispose() { }
        #endregion
    }
}
