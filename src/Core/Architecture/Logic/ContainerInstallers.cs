using ElleLia.Core.Architecture.Data;
using Zenject;

namespace ElleLia.Core.Architecture.Logic
{
    /// <summary>The project context's first installer: makes the project container and hands it to DI.</summary>
    public class ProjectContainerInstaller : MonoInstaller
    {
        public override void InstallBindings() => Container.BindInstance<IProjectContainer>(new ProjectContainer());
    }

    /// <summary>
    /// The scene context's first installer: makes the scene container and hands it to DI as
    /// ISceneContainer before the scene's ScriptableObjectInstallers run, then ticks the scene's
    /// elements.
    /// </summary>
    public class SceneContainerInstaller : MonoInstaller
    {
        #region Fields
        private SceneContainer _scene;
        #endregion

        public override void InstallBindings()
        {
            _scene = new SceneContainer(ProjectContainer.Instance);
            Container.BindInstance<ISceneContainer>(_scene);
        }

        #region Engine Messages
        private void Start() => _scene.InitializeElements();
        private void Update() => _scene.TickElements();
        private void LateUpdate() => _scene.LateTickElements();
        private void OnDestroy() => _scene.DisposeElements();
        #endregion
    }
}
