/*
 * Builds an object's statistics from a data asset and serves them by id. The installer constructs
 * the manager with the object's container and its asset. Each entry with MaxID 0 becomes a
 * Statistic, and any other becomes an ExhaustibleStatistic whose maximum is fetched by id only
 * when it is read.
 */
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.Helpers;
using UnityEngine;

namespace ElleLia.Core.Statistics.Logic
{
    public interface IStatisticsObjectManager :
        ILogicManager<IObjectContainer>
    {
        /// <summary>Null where none.</summary>
        IStatistic GetStatistic(UintID p_id);
        /// <summary>Null where none or not exhaustible.</summary>
        IExhaustibleStatistic GetExhaustibleStatistic(UintID p_id);
    }

    public class StatisticsObjectManager : LogicManager<IObjectContainer>, IStatisticsObjectManager
    {
        #region Fields
        private readonly Dictionary<uint, IStatistic> _statistics = new Dictionary<uint, IStatistic>();
        #endregion

        /// <summary>Without a data asset the object has no statistics.</summary>
        public StatisticsObjectManager(IObjectContainer p_container, StatisticsDataSO p_data) : base(p_container)
        {
            if (p_data == null) return;
            foreach (StatisticEntry entry in p_data.Statistics)
            {
                // A later entry with the same id replaces the earlier one. The lambda looks up
                // MaxID only when MaxValue is read, so the maximum's entry may come after this one
                // in the list. If no entry has that id, the read throws KeyNotFoundException.
                _statistics[entry.ID] = entry.MaxID == 0
                    ? new Statistic(entry.Value)
                    : new ExhaustibleStatistic(entry.Value, () => _statistics[entry.MaxID].GetValue());
            }
        }

        #region Statistics
        /// <summary>
        /// An unknown id gives null instead of throwing.
        /// </summary>
        public IStatistic GetStatistic(UintID p_id) => _statistics.GetValueOrDefault(p_id.Value);
        /// <summary>
        /// The as-cast gives null for a plain Statistic, so a stat without a MaxID is treated like
        /// a missing one.
        /// </summary>
        public IExhaustibleStatistic GetExhaustibleStatistic(UintID p_id) => GetStatistic(p_id) as IExhaustibleStatistic;
        #endregion
    }

    public class StatisticsObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private StatisticsDataSO _data;

        public override void Install() => new StatisticsObjectManager(Container, _data);
    }
}
