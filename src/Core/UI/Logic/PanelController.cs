/*
 * Builds and drives UI panel controllers. A scheme asset makes a controller from base data holding
 * the scene container and the panel's references. The controller shows or hides the panel through
 * the alpha of the CanvasGroup beside those references, and keeps IsShown at the target state, so
 * a panel mid-fade already reports where it is heading.
 */
using ElleLia.Core.Architecture.Data;
using DG.Tweening;
using UnityEngine;

namespace ElleLia.Core.UI.Logic
{
    public struct PanelControllerBaseData
    {
        public ISceneContainer SceneContainer;
        public PanelReferences PanelReferences;
    }

    /// <summary>Drives one panel: its references, a start, a per-frame update and its showing.</summary>
    public abstract class PanelController
    {
        #region Fields
        private const float K_FADE_DURATION = 0.25f;
        private readonly CanvasGroup _canvasGroup;
        #endregion

        protected ISceneContainer SceneContainer { get; }
        protected PanelReferences PanelReferences { get; }
        public bool IsShown { get; private set; }

        protected PanelController(ref PanelControllerBaseData p_baseData)
        {
            SceneContainer = p_baseData.SceneContainer;
            PanelReferences = p_baseData.PanelReferences;
            _canvasGroup = PanelReferences.GetComponent<CanvasGroup>();
            // Any alpha above zero, even 0.1, counts as shown.
            IsShown = _canvasGroup.alpha > 0;
        }

        public virtual void OnStart() { }
        public virtual void OnUpdate() { }

        /// <summary>Fades the panel's CanvasGroup in or out, or sets it if instant; a fade already that way goes on.</summary>
        public void ShowHidePanel(bool p_show, bool p_instant)
        {
            // A repeated animated request leaves the running fade alone; an instant one always
            // applies.
            if (p_show == IsShown && !p_instant) return;
            IsShown = p_show;
            // Stops any fade still running so it cannot overwrite the new alpha.
            _canvasGroup.DOKill();
            if (p_instant) _canvasGroup.alpha = p_show ? 1 : 0;
            else _canvasGroup.DOFade(p_show ? 1 : 0, K_FADE_DURATION).Play();
        }
    }

    public abstract class PanelControllerSchemeSO : ScriptableObject
    {
        public abstract PanelController CreatePanelController(ref PanelControllerBaseData p_baseData);
    }
}
