/*
 * Tutorial note that destroys itself on the player's first jump. Activate fetches the movement
 * manager and subscribes to OnJumped, and Deactivate unsubscribes from the manager Activate
 * stored, so it relies on Activate having run.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Tutorial.Notes.Logic;
using UnityEngine;
namespace ElleLia.VF.Movement.Logic
{
    [CreateAssetMenu(menuName = "Configs/Tutorial/Jump Tutorial Note", fileName = "Jump_Tutorial_Note")]
    public class JumpTutorialNoteSO :
        TutorialNoteSO
    {
        private IMovementPlayerManager _movementManager;
        public override void Activate(IObjectContainer p_playerContainer)
        {
            base.Activate(p_playerContainer);
            _movementManager = p_playerContainer.GetElement<IMovementPlayerManager>(true);
            _movementManager.OnJumped += JumpedHandler;
        }
        public override void Deactivate(IObjectContainer p_playerContainer)
        {
            base.Deactivate(p_playerContainer);
            _movementManager.OnJumped -= JumpedHandler;
        }
        private void JumpedHandler()
        {
            // Any jump completes the note, with no timer or extra condition.
            Destroy();
        }
    }
}
