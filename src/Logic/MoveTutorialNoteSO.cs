/*
 * Tutorial note that completes once the player has moved for a set amount of time. Activate
 * resolves the scene input manager and the player's movement manager, subscribes to OnMoved and
 * loads the countdown from _moveTime. Each moving event then subtracts the frame time until the
 * countdown runs out. The display text joins the four movement action names.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
namespace ElleLia.VF.Movement.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Move Tutorial Note", fileName = "Move_Tutorial_Note")]
    public class MoveTutorialNoteSO :
        TutorialNoteSO
    {
        [SerializeField] private float _moveTime;
        private float _moveTimer;
        private IInputSceneManager _inputManager;
        private IMovementPlayerManager _movementManager;
        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);
            _inputManager = p_playerContainer.Scene.GetElement<IInputSceneManager>(true);
            _movementManager = p_playerContainer.GetElement<IMovementPlayerManager>(true);
            _movementManager.OnMoved += MovedHandler;
            // Reset on each activation so the countdown starts again from the full time.
            _moveTimer = _moveTime;
        }
        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            _movementManager.OnMoved -= MovedHandler;
        }
        public override string GetDisplayText()
        {
            string actions = _inputManager.GameplayInputLayout.MovementMoveForward.ActionName;
            actions += _inputManager.GameplayInputLayout.MovementMoveBackward.ActionName;
            actions += _inputManager.GameplayInputLayout.MovementMoveLeft.ActionName;
            actions += _inputManager.GameplayInputLayout.MovementMoveRight.ActionName;

            return string.Format(Format, actions);
        }
        private void MovedHandler(Vector3 p_moveVector)
        {
            // Events with no x or z movement don't count, so a y-only vector leaves the timer
            // unchanged.
            if (p_moveVector.x == 0 && p_moveVector.z == 0) return;
            _moveTimer -= Time.deltaTime;

            // Example: with _moveTime 2 and a frame time of 0.016 s, it takes 125 moving events to
            // reach zero.
            if (_moveTimer <= 0)
            {
                Destroy();
            }
        }
    }
}
