using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.Core.Audio.Logic
{
    /// <summary>The scene's audio element; no scene of this module registers one.</summary>
    public interface ISceneAudioManager :
        ILogicManager<ISceneContainer>
    {
    }
}
