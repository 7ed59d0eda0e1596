/*
 * Keeps one project-wide time mode that any holder of ITimeProjectManager can read or change. The
 * installer asset binds it as a single, eagerly created instance. Nothing here reacts to a change,
 * so readers must check CurrentTimeMode themselves.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Time.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Time.Logic
{
    public interface ITimeProjectManager :
        ILogicManager<IProjectContainer>
    {
        TimeMode CurrentTimeMode { get; set; }
    }

    public class TimeProjectManager : LogicManager<IProjectContainer>, ITimeProjectManager
    {
        /// <summary>
        /// Starts at Normal, so time runs until something sets None.
        /// </summary>
        public TimeMode CurrentTimeMode { get; set; } = TimeMode.Normal;

        public TimeProjectManager(IProjectContainer p_container) : base(p_container) { }
    }

    [CreateAssetMenu(fileName = "Time_Project_Installer", menuName = "Installers/Time/Time Project Installer")]
    public class TimeProjectInstallerSO : ScriptableObjectInstaller
    {
        public override void InstallBindings() => Container.Bind<ITimeProjectManager>().To<TimeProjectManager>().AsSingle().NonLazy();
    }
}
