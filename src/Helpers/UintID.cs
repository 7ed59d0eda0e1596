using System;

namespace ElleLia.Helpers
{
    /// <summary>A numeric identifier, such as a statistic's id (0x30000 and up).</summary>
    [Serializable]
    public struct UintID
    {
        public uint Value;

        public UintID(uint p_value) { Value = p_value; }
    }
}
