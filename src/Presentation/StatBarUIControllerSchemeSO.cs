/*
 * Asset that builds a stat bar panel controller, giving it the panel's base data and the reference
 * ID of the exhaustible statistic picked in the Inspector.
 */
using ElleLia.Core.Statistics.Data;
using ElleLia.Core.UI.Logic;
using UnityEngine;

namespace ElleLia.VF.Movement.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/HUD/Stat Bar UI Controller Scheme")]
    public class StatBarUIControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField] private InspectorExhaustibleStatisticReference _exStatReference;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) => new StatBarUIController(ref p_baseData, _exStatReference.ReferenceID);
    }
}
