/*
 * Builds the player's movement manager on install from the container, the lean pivot and the arms
 * holder. It also pushes the non-kinematic rigidbodies that the CharacterController runs into.
 * Unity calls OnControllerColliderHit during CharacterController moves, and the push is a
 * horizontal impulse of the configured force.
 */
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.VF.Movement.Logic
{
    [RequireComponent(typeof(CharacterController))]
    public class MovementPlayerInstaller : MovementObjectInstaller
    {
        #region Properties

        [SerializeField]
        private Transform _leanPivot;

        [SerializeField]
        private Transform _armsHolder;

        [SerializeField]
        private LayerMask _pushCollisionMask;

        [SerializeField, Range(0f, 25f)]
        private float _pushCollisionForce = 1f;

        private MovementPlayerManager _manager;

        #endregion


        #region Bindings

        protected override void BindMovement()
        {
            _manager = new MovementPlayerManager(Container, _leanPivot, _armsHolder);
        }

        #endregion


        #region Methods

        private void OnControllerColliderHit(ControllerColliderHit p_hit)
        {
            // Get rigidbody being hit
            Rigidbody body = p_hit.collider.attachedRigidbody;
            // A collider with no rigidbody, or a kinematic body, does not respond to AddForce, so
            // it is skipped.
            if (body == null || body.isKinematic) return;

            // If not on mask
            if (((1 << body.gameObject.layer) & _pushCollisionMask.value) == 0) return;

            // Dont push from below the player
            if (p_hit.moveDirection.y < -0.3f) return;

            // Only push in the direction we are colliding with it
            var direction = new Vector3(p_hit.moveDirection.x, 0f, p_hit.moveDirection.z).normalized;
            // Example: hitting a box while moving along (1, 0.2, 1) flattens the direction to
            // about (0.71, 0, 0.71), so a force of 1 gives a horizontal impulse of length 1.
            body.AddForce(direction * _pushCollisionForce, ForceMode.Impulse);
        }

        #endregion
    }
}
