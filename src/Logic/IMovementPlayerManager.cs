using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Locomotion.Logic;
using ElleLia.Helpers;
using ElleLia.Helpers.Data;
using ElleLia.VF.Movement.Data;
using ElleLia.VF.Save.Data;
using ElleLia.VF.Save.Logic;
using UnityEngine;
namespace ElleLia.VF.Movement.Logic
{
    /// <summary>
    /// Interface del MovementPlayerManager con todos los métodos y propiedades que necesita otro logicManager
    /// para usarlo
    /// </summary>
    public interface IMovementPlayerManager :
        ILocomotionObjectManager,
        ISavableObjectManager
    {
        /// <summary>
        /// Subscribers receive a world-space move vector. The tutorial notes assume it fires once
        /// per frame while moving, because they subtract Time.deltaTime on each call.
        /// </summary>
        event Action<Vector3> OnMoved;
        event Action OnJumped;
        event Action<float> OnFall;
        event Action OnGrounded;
        event Action OnLeanZeroed;
        /// <summary>
        /// This carries no payload, so handlers read Type afterwards to learn the new value.
        /// </summary>
        event Action OnMoveTypeChanged;
        /// <summary>
        /// Delegates que nos permite bloquear comprobaciones de movimiento como:
        /// CanRotateCamera(), CanChangeMoveSpeedDel(), CanChangeMoveTypeDel(), CanJumpDel(), CanSway(), CanLean().
        /// </summary>
        BoolDelegate CanRotateCamera { get; set; }
        /// <summary>
        /// Each of these delegates lets external systems veto the matching action. Callers that
        /// assign to them replace whatever handler was already set, unless they combine delegates
        /// themselves.
        /// </summary>
        BoolDelegate<MoveSpeed> CanChangeMoveSpeedDel { get; set; }
        BoolDelegate<MoveType> CanChangeMoveTypeDel { get; set; }
        BoolDelegate CanJumpDel { get; set; }
        BoolDelegate CanSway { get; set; }
        BoolDelegate CanLean { get; set; }
        /// <summary>
        /// Hace que el player deje de recibir los Composite inputs. Esto es util por ejemplo cuando
        /// entra en un menú para que no siga moviendose o rotando la cámara.
        /// </summary>
        bool DisableComposite { get; set; }
        float SpeedModifier { get; }
        /// <summary>
        /// Devuelve el tipo de movimiento en el que se encuentra el jugador (Default o Crouch)
        /// </summary>
        MoveType Type { get; }
        /// <summary>
        /// Devuelve la velocidad de movimiento en la que se encuentra el jugador (Default, Walk, Run o Sprint)
        /// </summary>
        MoveSpeed Speed { get; }
        /// <summary>
        /// Vector que guarda la información de inputs del jugador en vidas de bidimensional
        /// </summary>
        Vector2 MoveVector { get; }
        /// <summary>
        /// This is velocity applied outside player input, such as gravity or jump force;
        /// ResetForceYVelocity clears only its Y component.
        /// </summary>
        Vector3 ForceVelocity { get; }
        CharacterController CharacterController { get; }
        Transform GroundChecker { get; }
        Transform CameraHolder { get; }
        bool IsLeanOut { get; }
        bool IsJumping { get; }
        /// <summary>
        /// Configuración para trabajar con los parámetros del módulo.
        /// </summary>
        MovementSceneConfigSO SceneConfig { get; }
        /// <summary>
        /// Método para reiniciar el estado del MovementPlayerManager.
        /// </summary>
        void Reset();
        /// <summary>
        /// Método para desactivar el modo Sprint.
        /// </summary>
        void DisableSprint();
        /// <summary>
        /// Método para desactivar el modo Crouch.
        /// </summary>
        void DisableCrouch();
        /// <summary>
        /// Método para sobreescribir el valor X de la rotación del PlayerCamera.
        /// El valor X de la rotación del PlayerCamera define su locación sobre el eje Y.
        /// </summary>
        void OverrideRotationX(float p_rotation);
        /// <summary>
        /// Congela o descongela el movimiento del player.
        /// </summary>
        /// <param name="p_flag"></param>
        void ToggleFreeze(bool p_flag);
        /// <summary>
        /// Método para sobreescribir el valor Y de la rotación del PlayerCamera.
        /// El valor Y de la rotación del PlayerCamera define su locación sobre el eje X.
        /// </summary>
        void OverrideRotationY(float p_rotation);
        /// <summary>
        /// Método para sobreescribir el valor Z de la rotación del PlayerCamera.
        /// El valor Z de la rotación del PlayerCamera define la inclinación de la cámara (lean).
        /// </summary>
        void OverrideRotationZ(float p_rotation);
        /// <summary>
        /// Metodo que cambia directamente la posicion del GroundChecker oubjeto del player.
        /// Este cambio no afecta a ningun otro transform.
        /// </summary>
        /// <param name="p_position">Posicio </param>
        void AdjustFootPosition(Vector3 p_position);
        /// <summary>
        /// Método para actualizar la posición global del transform del GroundChecker del Player.
        /// </summary>
        void SetFootPosition(Vector3 p_position);
        /// <summary>
        /// Método para resetear la Y en el ForceVelocity del Player.
        /// </summary>
        void ResetForceYVelocity();
        /// <summary>
        /// Método para invertir el vertical look.
        /// </summary>
        /// <param name="p_mode">Flag para activar o desactivar el vertical look.</param>
        void SetMouseYInvert(bool p_mode);
        /// <summary>
        /// Método para ajustar la sensibilidad del input del mouse.
        /// </summary>
        /// <param name="p_percentage">Porcentaje de sensibilidad entre 0 y 100</param>
        void SetMouseSensitivity(float p_percentage);
        /// <summary>
        /// Método para activar o desactivar el efecto visual del modo Sprint.
        /// </summary>
        /// <param name="p_mode">Flag para activar o desactivar el efecto del modo Sprint.</param>
        void SetSprintEffectActivity(bool p_mode);
    }
}
