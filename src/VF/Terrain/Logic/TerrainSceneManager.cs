/*
 * Finds which surface lies under a world point on the scene's active terrain. The point is turned
 * into terrain-local coordinates and then into an alphamap cell. The texture layer that weighs
 * most there picks an entry of the config's LayerSurfaces by index. The installer asset binds the
 * manager with that config.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Terrain.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Terrain.Logic
{
    public static class TerrainLayer
    {
        public const string Name = "Terrain";
    }

    public interface ITerrainSceneManager : ILogicManager<ISceneContainer>
    {
        TerrainSceneConfigSO Config { get; }
        UnityEngine.Terrain MainTerrain { get; }
        SurfaceDataSO GetSurfaceDataFromTerrainPoint(Vector3 p_point);
    }

    /// <summary>The scene's terrain: its footstep sound and the surface under a point.</summary>
    public class TerrainSceneManager : LogicManager<ISceneContainer>, ITerrainSceneManager
    {
        public TerrainSceneConfigSO Config { get; }
        /// <summary>
        /// Read anew on each access, so it follows whichever terrain Unity reports as active.
        /// </summary>
        public UnityEngine.Terrain MainTerrain => UnityEngine.Terrain.activeTerrain;

        public TerrainSceneManager(ISceneContainer p_container, TerrainSceneConfigSO p_config) : base(p_container) => Config = p_config;

        /// <summary>The surface of the texture layer that weighs most at the point; null off the terrain.</summary>
        public SurfaceDataSO GetSurfaceDataFromTerrainPoint(Vector3 p_point)
        {
            var data = MainTerrain.terrainData;
            Vector3 local = p_point - MainTerrain.transform.position;
            // Only x and z are checked, so a point above or below the terrain still gets the
            // surface of the cell under it. Points exactly on the edges count as on the terrain.
            if (local.x < 0 || local.z < 0 || local.x > data.size.x || local.z > data.size.z) return null;

            // Local x over the terrain's width, scaled to alphamap cells. With size.x 100 and
            // alphamapWidth 512, x 25 gives cell 128, and x 100 gives 512, which is clamped to the
            // last cell, 511.
            int x = Mathf.Clamp((int)(local.x / data.size.x * data.alphamapWidth), 0, data.alphamapWidth - 1);
            int y = Mathf.Clamp((int)(local.z / data.size.z * data.alphamapHeight), 0, data.alphamapHeight - 1);
            // Reads a single cell; the array's third index runs over the texture layers.
            float[,,] weights = data.GetAlphamaps(x, y, 1, 1);
            int layer = 0;
            // Starting from layer 0 with a strict greater-than, a tie keeps the lower layer:
            // weights of 0.5 and 0.5 pick layer 0.
            for (int i = 1; i < weights.GetLength(2); i++)
            {
                if (weights[0, 0, i] > weights[0, 0, layer]) layer = i;
            }
            // LayerSurfaces needs one entry for each terrain layer, in the same order. A null
            // entry returns null, the same as a point off the terrain.
            return Config.LayerSurfaces[layer];
        }
    }

    [CreateAssetMenu(menuName = "Installers/Terrain/Terrain Scene Installer")]
    public class TerrainSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private TerrainSceneConfigSO _config;

        public override void InstallBindings() => Container.Bind<ITerrainSceneManager>().To<TerrainSceneManager>().AsSingle().WithArguments(_config).NonLazy();
    }
}
