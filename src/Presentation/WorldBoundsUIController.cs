/*
 * Shows a hint panel when the player keeps moving toward a world boundary. Each update, while the
 * player moves or has input, it casts a ray from the player along the input direction against the
 * World_Bounds layer. A hit held for TimeToShow opens the panel, with text chosen by the
 * collider's tag. The panel closes after TimeToHide, or as soon as the ray stops hitting. OnStart
 * must run before OnUpdate so that the movement manager is resolved.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Movement.Logic;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Movement.Presentation
{
    public partial class WorldBoundsUIController :
        PanelController
    {
        public WorldBoundsUIController(ref PanelControllerBaseData p_baseData, WorldBoundsUIControllerSchemeSO.Data p_data) :
        base(ref p_baseData)
        {
            _data = p_data;

            // The label is looked up in the second panel element by its reference name.
            _label = PanelReferences.PanelElements[1].GetReference<TextMeshProUGUI>("Text");
        }
        public override void OnStart()
        {
            base.OnStart();
            _movementManager = SceneContainer.Project.Player.GetElement<IMovementPlayerManager>(true) as MovementPlayerManager;
        }
        public override void OnUpdate()
        {
            base.OnUpdate();
            if (_blockerShowed)
            {
                _timer += Time.deltaTime;
                if (_timer >= _data.TimeToHide)
                {
                    _timer = 0;
                    _blockerShowed = false;
                    ShowHidePanel(false, false);
                }
            }
            // A single _timer serves both the show and the hide countdowns, and it is reset
            // whenever the panel state flips.
            if (_movementManager.IsMoving || _movementManager.MoveInput.magnitude > 0)
            {
                Transform character = _movementManager.Container.GameObject.transform;
                Vector2 inputDirection = _movementManager.MoveVector;

                Vector3 rayOrigin = character.position;
                // Example: input (1,0) casts along character.right, while input (0.5,1) casts
                // forward and to the right.
                Vector3 rayDirection = (character.right * inputDirection.x) + (character.forward * inputDirection.y);

                if (Physics.Raycast(rayOrigin, rayDirection, out RaycastHit info, _data.RayDistance,  LayerMask.GetMask("World_Bounds")))
                {
                    if (!_blockerShowed)
                    {
                        _timer += Time.deltaTime;
                        if (_timer >= _data.TimeToShow)
                        {
                            _timer = 0;
                            _blockerShowed = true;
                            // Water_Bound and Climb_Bound tags get their own texts; any other tag
                            // uses the default text.
                            if (info.collider.tag == "Water_Bound")
                            {
                                _label.text = _data.WaterText.GetLocalizedString();
                            }
                            else if (info.collider.tag == "Climb_Bound")
                            {
                                _label.text = _data.ClimbText.GetLocalizedString();
                            }
                            else
                            {
                                _label.text = _data.DefaultText.GetLocalizedString();
                            }
                            ShowHidePanel(true, false);
                        }
                    }
                }
                else
                {
                    // Losing the hit closes the panel at once and restarts the show countdown.
                    _timer = 0;
                    _blockerShowed = false;
                    ShowHidePanel(false, false);
                }
            }
        }
    }
}
