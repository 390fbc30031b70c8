/*
 * Contract the engine implements: record one or several metric items, then send them.
 */
using System.Collections.Generic;

namespace Intuit.Applications.TI.Core.Interfaces
{
    public interface IMetrics
    {
        void AddMetric(MetricItem metric);

        void AddMetrics(IList<MetricItem> metrics);

        void SendMetrics();
    }
}
