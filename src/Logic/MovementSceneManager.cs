using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Movement.Data;
using Zenject;
using UnityEngine;
namespace ElleLia.VF.Movement.Logic
{
    /// <summary>
    /// El MovementSceneManager es el encargado de gestionar la lógica general 
    /// del módulo de Movement a nivel de escena. Se inicializa a través del MovementSceneInstaller
    /// y da acceso a la configuración del módulo.
    /// </summary>
    internal class MovementSceneManager :
        LogicManager<ISceneContainer>,
        IMovementSceneManager
    {
        /// <summary>
        /// Read-only after construction; every caller sees the same asset instance that the
        /// installer passed in.
        /// </summary>
        public MovementSceneConfigSO Config { get; }

        /// <summary>
        /// The config argument comes from the installer's WithArguments call; if the installer
        /// field is left unassigned, it arrives as null.
        /// </summary>
        public MovementSceneManager(ISceneContainer p_container, MovementSceneConfigSO p_config) :
        base(p_container)
        {
            Config = p_config;
        }
    }
}
