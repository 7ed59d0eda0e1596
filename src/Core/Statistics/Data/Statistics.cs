/*
 * Turns statistics configured in an asset into per-object values. Each entry becomes either a
 * plain value or, when it names a maximum, a spendable value whose ceiling is read from another
 * statistic on each access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.Core.Statistics.Data
{
    /// <summary>A statistic's id, starting value and id of its maximum (0 = not exhaustible).</summary>
    [Serializable]
    public class StatisticEntry
    {
        public uint ID;
        public float Value;
        public uint MaxID;
    }

    [CreateAssetMenu(fileName = "Statistics_Data", menuName = "Configs/Statistics/Statistics Data")]
    public class StatisticsDataSO : ScriptableObject
    {
        [SerializeField] private List<StatisticEntry> _statistics = new List<StatisticEntry>();

        public IReadOnlyList<StatisticEntry> Statistics => _statistics;
    }

    public class Statistic : IStatistic
    {
        protected float _value;

        public Statistic(float p_value) { _value = p_value; }

        public float GetValue() => _value;
    }

    /// <summary>Spent down to 0; its maximum is another statistic's value.</summary>
    public class ExhaustibleStatistic : Statistic, IExhaustibleStatistic
    {
        /// <summary>
        /// Evaluated on every MaxValue read, so the maximum follows the other statistic's current
        /// value rather than a copy taken at construction.
        /// </summary>
        private readonly Func<float> _maxValue;

        public ExhaustibleStatistic(float p_value, Func<float> p_maxValue) : base(p_value) { _maxValue = p_maxValue; }

        public float MaxValue => _maxValue();
        /// <summary>
        /// The check is at least the amount, so 5 left covers a cost of exactly 5.
        /// </summary>
        public bool IsValueSufficient(float p_value) => _value >= p_value;
        /// <summary>
        /// Spending past zero lands on 0: with 3 left, RemoveValue(5) gives Mathf.Max(0, -2) = 0.
        /// </summary>
        public void RemoveValue(float p_value) => _value = Mathf.Max(0f, _value - p_value);
    }
}
