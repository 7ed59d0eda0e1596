/*
 * Creates the HUD's panel controllers from the installer's list of scheme and scene-object-name
 * pairs, then drives them. InitializeElement must run once before TickElement. It finds each named
 * panel, has the scheme build that panel's controller, and only after all are built calls OnStart
 * on each. TickElement then calls OnUpdate on each controller in entry order.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.UI.Logic
{
    [Serializable]
    public class HUDPanelEntry
    {
        public PanelControllerSchemeSO Scheme;
        /// <summary>The name of the panel's object in the scene.</summary>
        public string PanelName;
    }

    /// <summary>Builds each HUD panel's controller, starts them once and updates them every frame.</summary>
    public class HUDSceneManager : LogicManager<ISceneContainer>, ILogicManager
    {
        private readonly List<HUDPanelEntry> _panels;

        /// <summary>In the order of the entries.</summary>
        public List<PanelController> Controllers { get; } = new List<PanelController>();

        public HUDSceneManager(ISceneContainer p_container, List<HUDPanelEntry> p_panels) : base(p_container) => _panels = p_panels;

        #region Life Cycle
        public void InitializeElement()
        {
            foreach (HUDPanelEntry panel in _panels)
            {
                // GameObject.Find matches active objects only, by name. A missing or inactive
                // panel gives null, the GetComponent call then throws, and the panels after it are
                // not built.
                var data = new PanelControllerBaseData { SceneContainer = Container, PanelReferences = GameObject.Find(panel.PanelName).GetComponent<PanelReferences>() };
                Controllers.Add(panel.Scheme.CreatePanelController(ref data));
            }
            // Started in a second pass, so every controller already exists when any OnStart runs.
            Controllers.ForEach(p_controller => p_controller.OnStart());
        }

        /// <summary>
        /// Before InitializeElement the list is empty, so this updates nothing.
        /// </summary>
        public void TickElement() => Controllers.ForEach(p_controller => p_controller.OnUpdate());
        #endregion
    }

    [CreateAssetMenu(menuName = "Installers/UI/HUD Scene Installer")]
    public class HUDSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private List<HUDPanelEntry> _panels;

        public override void InstallBindings() => Container.Bind<HUDSceneManager>().AsSingle().WithArguments(_panels).NonLazy();
    }
}
