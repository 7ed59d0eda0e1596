using ElleLia.Helpers;

namespace ElleLia.Core.Statistics.Data
{
    public interface IStatistic
    {
        float GetValue();
    }

    /// <summary>A statistic that is spent and has a maximum, such as stamina.</summary>
    public interface IExhaustibleStatistic : IStatistic
    {
        float MaxValue { get; }
        bool IsValueSufficient(float p_value);
        void RemoveValue(float p_value);
    }

    /// <summary>Names an exhaustible statistic from an asset.</summary>
    [System.Serializable]
    public class InspectorExhaustibleStatisticReference
    {
        public UintID ReferenceID;
    }
}
