using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Input.Logic;
using UnityEngine;

namespace ElleLia.VF.Tutorial.Notes.Logic
{
    /// <summary>A tutorial note, active on the player until what it teaches is done.</summary>
    public abstract class TutorialNoteSO : ScriptableObject
    {
        #region Fields
        [SerializeField] private string _format;
        protected IInputSceneManager _inputSceneManager;
        #endregion

        /// <summary>Raised by Destroy: the note is done.</summary>
        public event Action OnDestroyed;
        public string Format => _format;

        public virtual void Activate(IObjectContainer p_playerContainer) => _inputSceneManager = p_playerContainer.Scene.GetElement<IInputSceneManager>(true);
        public virtual void Deactivate(IObjectContainer p_playerContainer) { }
        public virtual string GetDisplayText() => Format;
        protected void Destroy() => OnDestroyed?.Invoke();
    }
}
