using System;

namespace ElleLia.Helpers
{
    /// <summary>A numeric identifier, such as a statistic's id (0x30000 and up).</summary>
    [Serializable]
    public struct UintID : IEquatable<UintID>
    {
        public uint Value;

        public UintID(uint p_value) { Value = p_value; }

        public bool Equals(UintID p_other) => Value == p_other.Value;
        public override bool Equals(object p_other) => p_other is UintID id && Equals(id);
        public override int GetHashCode() => (int)Value;
        public override string ToString() => "0x" + Value.ToString("X");
    }
}
