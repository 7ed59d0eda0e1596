/*
 * Installs AI movement. On install it creates a MovementAiManager from the container and the
 * serialized locomotion data, and exposes that manager through AiManager. The object must carry a
 * NavMeshAgent.
 */
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using UnityEngine.AI;

namespace ElleLia.VF.Movement.Logic
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class MovementAiInstaller : MovementObjectInstaller
    {
        #region Properties

        [SerializeField]
        private LocomotionAnimationsDataSO _locomotionAnimations;

        public MovementAiManager AiManager => _aiManager;

        private MovementAiManager _aiManager;

        #endregion


        #region Bindings

        protected override void BindMovement() => _aiManager = new MovementAiManager(Container, _locomotionAnimations);

        #endregion
    }
}
