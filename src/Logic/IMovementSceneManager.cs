using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Movement.Data;
namespace ElleLia.VF.Movement.Logic
{
    /// <summary>
    /// Interface del MovementSceneManager con todos los métodos y propiedades que necesita otro logicManager
    /// para usarlo
    /// </summary>
    public interface IMovementSceneManager :
        ILogicManager<ISceneContainer>
    {
        MovementSceneConfigSO Config { get; }
    }
}
