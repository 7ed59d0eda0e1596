using ElleLia.VF.Movement.Data;
using Zenject;
using UnityEngine;
namespace ElleLia.VF.Movement.Logic
{
    /// <summary>
    /// Scriptable Object Installer que se encarga de inicializar el MovmentSceneManager en una escena específica.
    /// </summary>
    [CreateAssetMenu(fileName =
        "Movement_Scene_Installer", menuName = "Installers/Movement/Movement Scene Installer"
    )]
    public class MovementSceneInstallerSO :
        ScriptableObjectInstaller
    {
        /// <summary>
        /// Configuración del MovementSceneManager
        /// </summary>
        [SerializeField] private MovementSceneConfigSO _config;
        /// <summary>
        /// Método que inicializa la instancia única del MovementSceneManager pasándole su correspondiente configuración
        /// </summary>
        public override void InstallBindings()
        {
            // One shared instance per scene container, built at install time rather than on first
            // request, so the config is injected before any player or AI manager asks for it.
            Container.Bind<IMovementSceneManager>()
            .To<MovementSceneManager>()
            .AsSingle()
            .WithArguments(_config)
            .NonLazy();
        }
    }
}
