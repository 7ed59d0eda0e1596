using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.Core.Architecture.Logic
{
    /// <summary>
    /// Installs one part of an object's logic into the object's container; ObjectInstaller runs
    /// Install() of each one on its GameObject.
    /// </summary>
    public abstract class ObjectContainerInstaller : MonoBehaviour
    {
        public IObjectContainer Container { get; set; }

        public virtual void Install() { }
    }

    /// <summary>
    /// Makes the object's container in the current scene, runs every ObjectContainerInstaller of the
    /// object, then drives the container's life cycle from the engine's messages.
    /// </summary>
    public class ObjectInstaller : MonoBehaviour
    {
        #region Fields
        /// <summary>Marks this object as the project's player.</summary>
        [SerializeField] private bool _isPlayer;
        private ObjectContainer _container;
        #endregion

        #region Engine Messages
        private void Awake()
        {
            ProjectContainer project = ProjectContainer.Instance;
            _container = new ObjectContainer(gameObject, project.CurrentScene);
            if (_isPlayer) project.Player = _container;

            foreach (ObjectContainerInstaller installer in gameObject.GetComponents<ObjectContainerInstaller>())
            {
                installer.Container = _container;
                installer.Install();
            }
        }

        private void Start() => _container.InitializeElements();
        private void Update() => _container.TickElements();
        private void LateUpdate() => _container.LateTickElements();
        private void OnDestroy() => _container.DisposeElements();
        #endregion
    }
}
