using ElleLia.VF.Movement.Logic;
using TMPro;

namespace ElleLia.VF.Movement.Presentation
{
    /// <summary>Warns the player moving at a world bound; panel element 1 holds the "Text" label.</summary>
    public partial class WorldBoundsUIController
    {
        #region Fields
        private readonly WorldBoundsUIControllerSchemeSO.Data _data;
        private readonly TextMeshProUGUI _label;
        private MovementPlayerManager _movementManager;
        private float _timer;
        private bool _blockerShowed;
        #endregion
    }
}
