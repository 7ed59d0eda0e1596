using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using UnityEngine;
using UnityEngine.AI;
namespace ElleLia.VF.Movement.Logic
{
    /// <summary>
    /// Interface del IMovementAiManager con todos los métodos y propiedadesque necesita otro logicManager
    /// para usarlo
    /// </summary>
    public interface IMovementAiManager :
        ILogicManager<IObjectContainer>,
        IDetectable
    {
        NavMeshAgent Agent { get; }
        NavMeshObstacle Obstacle { get; }
        bool IsPaused { get; }
        bool IsMoving { get; }
        bool IsReached { get; }
        float DistanceToDestination { get; }
        /// <summary>
        /// Método para pausar la navegación del agente.
        /// Actualiza la propiedad IsPaused de la lógica
        /// </summary>
        void Pause();
        void Stop();
        void Resume();
        void Walk();
        void Run();
        void Sprint();
        /// <summary>
        /// The parameter is a duration passed in by the caller; its unit and behaviour belong to
        /// the implementation.
        /// </summary>
        void Interrupt(float p_time);
        void SetPosition(Vector3 p_position);
        /// <summary>
        /// Método para rotar el Transform del game object a una rotación determinada
        /// </summary>
        void SetRotation(Quaternion p_quaternion);
        /// <summary>
        /// Método para mover al agente a una posición determinada.
        /// Actualiza la propiedad IsMoving de la lógica
        /// </summary>
        /// <param name="p_target">Una posición en el mundo adonde el personaje se quiere mover </param>
        void MoveTo(Vector3 p_target);
        void MoveInDirection(Vector3 p_direction);
        /// <summary>
        /// Método para rotar el Game Object en un cierto tiempo.
        /// </summary>
        /// <param name="p_postition">La posicion a la que se quiere realizar la rotacion.</param>
        void RotateToInTime(Vector3 p_postition);
        /// <summary>
        /// Método para rotar el Game Object a una posición concreta.
        /// </summary>
        /// <param name="p_postition">La posicion a la que se quiere realizar la rotacion instantanea.</param>
        void RotateTo(Vector3 p_postition);
        /// <summary>
        /// Método para inicializar el AnimatorManager del enemigo. 
        /// </summary>
        void InitializeAnimatorManager();

        /// <summary>
        /// It is separate from the initialization of the animator manager, so callers are
        /// responsible for calling both.
        /// </summary>
        void InitializeNavMeshAgent();
    }
}
