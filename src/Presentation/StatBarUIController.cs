/*
 * Sizes a stat bar's fill to the stat's fraction of its maximum and fades a pointer in or out to
 * match.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Movement.Logic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Movement.Presentation
{
    public partial class StatBarUIController :
        PanelController
    {
        public void UpdateValues()
        {
            // Example: a value of 30 with a max of 100 gives 0.3, so the fill width becomes 0.3 ×
            // _originSize.
            float value = _stat.GetValue() / _stat.MaxValue;

            _fill.rectTransform.sizeDelta = new Vector2(_originSize * value, _fill.rectTransform.sizeDelta.y);

            // The pointer hides when the bar is full or below the fade-in threshold. _isFading
            // keeps a fade-in from restarting on every call until that fade completes or is
            // killed.
            if (value >= 1 || value < _fadeInMinValue)
            {
                _pointer.DOKill();
                _pointer.DOFade(0, _fadeDuration).Play();
            }
            else if (value > 0 && _pointer.alpha < 1 && !_isFading)
            {
                _pointer.DOKill();
                _pointer.DOFade(1, _fadeDuration)
                .Play()
                .OnComplete(() => _isFading = false)
                .OnKill(() => _isFading = false);

                _isFading = true;
            }
        }
    }
}
