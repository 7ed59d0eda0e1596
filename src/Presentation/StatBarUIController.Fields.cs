/*
 * Builds a stat bar's controller. It resolves one of the player's exhaustible statistics by id and
 * takes the fill image and the pointer group from the panel's first element. OnUpdate calls
 * UpdateValues each frame.
 */
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.Statistics.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Movement.Presentation
{
    /// <summary>A bar of a player's exhaustible statistic; panel element 0 holds the "Fill" Image and the "Pointer" CanvasGroup.</summary>
    public partial class StatBarUIController
    {
        #region Fields
        private readonly IExhaustibleStatistic _stat;
        private readonly Image _fill;
        private readonly CanvasGroup _pointer;
        private readonly float _originSize;
        private readonly float _fadeInMinValue = 0.05f;
        private readonly float _fadeDuration = 0.25f;
        private bool _isFading;
        #endregion

        public StatBarUIController(ref PanelControllerBaseData p_baseData, UintID p_statId) : base(ref p_baseData)
        {
            // The id must name a statistic with a nonzero MaxID. If it does not, or if no
            // statistic has that id, _stat is null.
            _stat = SceneContainer.Project.Player.GetElement<IStatisticsObjectManager>(true).GetExhaustibleStatistic(p_statId);
            // GetReference throws InvalidOperationException when no reference has the key, because
            // First finds nothing. Element 0 must therefore register both "Fill" and "Pointer".
            _fill = PanelReferences.PanelElements[0].GetReference<Image>("Fill");
            _pointer = PanelReferences.PanelElements[0].GetReference<CanvasGroup>("Pointer");
            // Read once, at construction, from the fill's width as laid out in the scene.
            _originSize = _fill.rectTransform.sizeDelta.x;
        }

        public override void OnUpdate() => UpdateValues();
    }
}
