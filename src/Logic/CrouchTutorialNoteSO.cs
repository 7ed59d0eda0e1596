/*
 * Tutorial note that removes itself once the player enters crouch. Activate resolves the player's
 * movement manager and subscribes to its move-type event, and Deactivate unsubscribes from that
 * same stored manager, so Activate must run first. The display text fills the note's format with
 * the crouch binding's display string.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
using UnityEngine.InputSystem;
namespace ElleLia.VF.Movement.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Crouch Tutorial Note", fileName = "Crouch_Tutorial_Note")]
    public class CrouchTutorialNoteSO :
        TutorialNoteSO
    {
        private IMovementPlayerManager _movementManager;
        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);
            _movementManager = p_playerContainer.GetElement<IMovementPlayerManager>(true);
            _movementManager.OnMoveTypeChanged += MovedTypeChangedHandler;
        }
        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            _movementManager.OnMoveTypeChanged -= MovedTypeChangedHandler;
        }
        private void MovedTypeChangedHandler()
        {
            // Type changes that do not end in Crouch are ignored; only reaching Crouch ends the
            // note.
            if (_movementManager.Type != Data.MoveType.Crouch) return;
            Destroy();
        }

        public override string GetDisplayText()
        {
            return string.Format(Format,
                _inputSceneManager.GameplayInputLayout.MovementCrouch.Action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions)
            );
        }
    }
}
