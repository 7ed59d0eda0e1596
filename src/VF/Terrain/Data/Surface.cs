using ElleLia.Core.Audio.Data;
using UnityEngine;

namespace ElleLia.VF.Terrain.Data
{
    /// <summary>What a ground surface sounds like under a footstep.</summary>
    [CreateAssetMenu(menuName = "Configs/Terrain/Surface Data")]
    public class SurfaceDataSO : ScriptableObject
    {
        [SerializeField] private AudioSwitchObjectDefinitionSO _surfaceSwitch;
        public AudioSwitchObjectDefinitionSO SurfaceSwitch => _surfaceSwitch;
    }

    /// <summary>Gives a non-terrain object the surface its footsteps sound on.</summary>
    public class Surface : MonoBehaviour
    {
        [SerializeField] private SurfaceDataSO _config;
        public SurfaceDataSO Config => _config;
    }

    /// <summary>The footstep sound and the surface of each terrain texture layer, in alphamap order.</summary>
    [CreateAssetMenu(menuName = "Configs/Terrain/Terrain Scene Config")]
    public class TerrainSceneConfigSO : ScriptableObject
    {
        [SerializeField] private AudioEventObjectDefinitionSO _footstepEvent;
        [SerializeField] private SurfaceDataSO[] _layerSurfaces;
        public AudioEventObjectDefinitionSO FootstepEvent => _footstepEvent;
        public SurfaceDataSO[] LayerSurfaces => _layerSurfaces;
    }
}
