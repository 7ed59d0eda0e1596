/*
 * Tutorial note that completes after the player has sprinted for a set time. Activate fetches the
 * movement manager, subscribes to OnMoved and loads the countdown from _sprintTime. Each event
 * received while Speed is Sprint subtracts the frame time. The display text shows the sprint
 * binding.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Movement.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using UnityEngine.InputSystem;
namespace ElleLia.VF.Movement.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Sprint Tutorial Note", fileName = "Sprint_Tutorial_Note")]
    public class SprintTutorialNoteSO :
        TutorialNoteSO
    {
        [SerializeField] private float _sprintTime;
        private float _sprintTimer;
        private IMovementPlayerManager _movementManager;
        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);
            _movementManager = p_playerContainer.GetElement<IMovementPlayerManager>(true);
            _movementManager.OnMoved += MovedHandler;
            // Reset on each activation so the countdown begins from the full sprint time.
            _sprintTimer = _sprintTime;
        }
        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            _movementManager.OnMoved -= MovedHandler;
        }
        private void MovedHandler(Vector3 p_moveVector)
        {
            // Events at any other speed are skipped. Sprint time needn't be continuous, because
            // the timer isn't reset when sprinting stops.
            if (_movementManager.Speed != MoveSpeed.Sprint) return;
            _sprintTimer -= Time.deltaTime;

            if (_sprintTimer <= 0)
            {
                Destroy();
            }
        }
        public override string GetDisplayText()
        {
            return string.Format(Format,
                _inputSceneManager.GameplayInputLayout.MovementSprint.Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions)
            );
        }
    }
}
