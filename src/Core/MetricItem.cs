using System;

namespace Intuit.Applications.TI.Core
{
    /// <summary>
    /// Base of all metric items: every public property of a subclass is written as a metric field.
    /// </summary>
    public abstract class MetricItem
    {
    }

    /// <summary>
    /// Inherited is false, so a subclass of a tagged item gets no type from its parent and needs
    /// its own attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MetricItemTypeAttribute : Attribute
    {
        public MetricItemTypeAttribute(MetricItemType type)
        {
            this.MetricType = type;
        }

        public MetricItemType MetricType { get; private set; }
    }

    /// <summary>
    /// Same names as Payload.MetricType: the writer parses one into the other by name.
    /// </summary>
    public enum MetricItemType
    {
        SubmitMetric,
        ImageMetric,
        ReviewMetric,
        ReviewEditMetric,
        ReviewMapMetric,
    }
}
