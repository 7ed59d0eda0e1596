/*
 * Asset that builds a world bounds panel controller from the panel's base data and one Data
 * instance set in the Inspector.
 */
using ElleLia.Core.UI.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Movement.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/HUD/World Bounds UI Controller Scheme")]
    public class WorldBoundsUIControllerSchemeSO : PanelControllerSchemeSO
    {
        [SerializeField] private Data _additionalData;

        /// <summary>
        /// Data is a class, so every controller made from this asset gets the same Data object.
        /// </summary>
        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData) => new WorldBoundsUIController(ref p_baseData, _additionalData);

        [System.Serializable]
        public class Data
        {
            public LocalizedString DefaultText;
            public LocalizedString WaterText;
            public LocalizedString ClimbText;
            /// <summary>
            /// These initializers only set the defaults for new assets; values saved in an asset
            /// replace them.
            /// </summary>
            public float TimeToHide = 5;
            public float TimeToShow = 0.2f;
            public float RayDistance = 1;
        }
    }
}
