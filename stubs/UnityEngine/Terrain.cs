// Plain stand-in for the Unity engine's terrain: heightmap and texture weights. Not the engine; see
// README.md.
namespace UnityEngine
{
    /// <summary>A heightfield whose corner is at the object's position, spreading over +x and +z.</summary>
    public class Terrain : Behaviour
    {
        /// <summary>The latest terrain made.</summary>
        public static Terrain activeTerrain { get; internal set; }
        public TerrainData terrainData = new TerrainData();

        public Terrain() { activeTerrain = this; }

        /// <summary>Height above the object's position at the point's x/z, clamped to the terrain's area.</summary>
        public float SampleHeight(Vector3 p_worldPosition)
        {
            TerrainData data = terrainData;
            int last = data.heightmapResolution - 1;
            float u = Mathf.Clamp01((p_worldPosition.x - transform.position.x) / data.size.x) * last;
            float v = Mathf.Clamp01((p_worldPosition.z - transform.position.z) / data.size.z) * last;
            int x = System.Math.Min((int)u, last - 1), z = System.Math.Min((int)v, last - 1);
            float[,] h = data.heights;
            float near = Mathf.Lerp(h[z, x], h[z, x + 1], u - x), far = Mathf.Lerp(h[z + 1, x], h[z + 1, x + 1], u - x);
            return Mathf.Lerp(near, far, v - z) * data.size.y;
        }
    }

    public class TerrainData : Object
    {
        public Vector3 size = Vector3.one;

        /// <summary>Heights 0..1 of size.y, indexed [z, x], spread over size.x and size.z.</summary>
        public float[,] heights = new float[33, 33];

        private float[,,] _alphamaps;

        /// <summary>Samples a side; set, a flat heightmap.</summary>
        public int heightmapResolution { get => heights.GetLength(0); set => heights = new float[value, value]; }
        public int alphamapWidth => _alphamaps?.GetLength(1) ?? 0;
        public int alphamapHeight => _alphamaps?.GetLength(0) ?? 0;
        public int alphamapLayers => _alphamaps?.GetLength(2) ?? 0;

        /// <summary>Texture weights of the block at (x, y), indexed [y, x, layer].</summary>
        public float[,,] GetAlphamaps(int p_x, int p_y, int p_width, int p_height)
        {
            var map = new float[p_height, p_width, alphamapLayers];
            for (int y = 0; y < p_height; y++)
                for (int x = 0; x < p_width; x++)
                    for (int l = 0; l < alphamapLayers; l++) map[y, x, l] = _alphamaps[p_y + y, p_x + x, l];
            return map;
        }

        /// <summary>Writes the block at (x, y); the first call sizes the alphamaps to fit it.</summary>
        public void SetAlphamaps(int p_x, int p_y, float[,,] p_map)
        {
            _alphamaps ??= new float[p_y + p_map.GetLength(0), p_x + p_map.GetLength(1), p_map.GetLength(2)];
            for (int y = 0; y < p_map.GetLength(0); y++)
                for (int x = 0; x < p_map.GetLength(1); x++)
                    for (int l = 0; l < p_map.GetLength(2); l++) _alphamaps[p_y + y, p_x + x, l] = p_map[y, x, l];
        }
    }
}
