/*
 * Turns metric item objects into payload entries by reflecting over their public properties. Each
 * item is written to its own XML file in the metric data directory, where MetricReader later
 * collects "*.xml" files. Scalar values become named string fields, and generic collections of
 * metric items become nested entries built by the same routine, so an item tree maps to an entry
 * tree.
 */
using System;
using System.Collections.Generic;
using Intuit.Applications.TI.Core;
using Intuit.Applications.TI.Core.Util;
using Intuit.Applications.TI.Engine.Metrics.Payload;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Intuit.Applications.TI.Engine.Metrics
{
    public class MetricWriter
    {
        /// <summary>
        /// Each item gets its own root with the customer account number and a single entry. An item
        /// that yields a null entry writes no file. An exception on one item stops the loop, with
        /// the files for earlier items already written.
        /// </summary>
        public void WriteMetrics(IList<MetricItem> metricItems)
        {
            AssertHelper.NotNull(metricItems, "metrics", "");

            // create a list of metric entries
            foreach (MetricItem item in metricItems)
            {                
                Payload.Metrics metrics = new Payload.Metrics();
                metrics.MetricEntry = new MetricEntry[1];
                metrics.CAN = Configuration.Instance.CustomerAccountNumber;
                metrics.MetricEntry[0] = this.CacheMetric(item);
                
                // write the cached metric
                if (metrics.MetricEntry[0] != null)
                {
                    // A fresh GUID plus ".xml" names each file so writers do not collide.
                    string fileName = Path.ChangeExtension(Guid.NewGuid().ToString(), ".xml"); 
                    fileName = Path.Combine(Configuration.Instance.MetricDataPath, fileName); 
                    SerializeHelper.Serialize(fileName, metrics);
                }
            }
        }

        #region Private 

        /// <summary>
        /// Null and DateTime.MinValue return null so the field is dropped. Booleans become
        /// lowercase "true" or "false". Everything else, dates included, uses ToString under the
        /// current culture.
        /// </summary>
        private string ConvertValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            switch (value.GetType().Name)
            {
                case "DateTime":
                    if ((DateTime)value == DateTime.MinValue)
                    {
                        return null;
                    }
                    else
                    {
                        return value.ToString();
                    }

                case "Boolean":
                    return value.ToString().ToLower();
            }

            // default
            return value.ToString();
        }

        private MetricEntry CacheMetric(MetricItem metric)
        {
            AssertHelper.NotNull(metric, "metric", "");

            // Retrieve the data from the object attribute 
            Type type = metric.GetType();
            object[] attributes = type.GetCustomAttributes(false);
            AssertHelper.NotNull(attributes, "attributes", "");

            // Attributes are read without inheritance, so the item's own class must carry the
            // metric type attribute or the assertion fails.
            MetricItemTypeAttribute metricItemAttribute = attributes.FirstOrDefault(obj => obj is MetricItemTypeAttribute) as MetricItemTypeAttribute;
            AssertHelper.NotNull(metricItemAttribute, "metricItemAttribute", ""); 

            // get properties 
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            if (properties == null | properties.Length == 0)
            {
                return null; 
            }

            // go through all of the properties and cache the nested metrics. 
            MetricEntry result = new MetricEntry();
            // The type is matched by name, so the attribute's type name must exist in the payload
            // MetricType enum or Enum.Parse throws.
            result.MetricType = (MetricType)Enum.Parse(typeof(MetricType), metricItemAttribute.MetricType.ToString());

            List<MetricField> fields = new List<MetricField>();
            List<MetricEntry> entries = new List<MetricEntry>();
            foreach (PropertyInfo property in properties)
            {
                object value = property.GetValue(metric, null);
                if (value == null)
                { 
                    continue;
                }

                // A string is enumerable but not generic, and a boxed nullable value has a generic
                // property type but is not enumerable, so both become fields. OfType drops
                // non-metric elements, so a List<int> property yields neither a field nor an
                // entry.
                if (property.PropertyType.IsGenericType && value is System.Collections.IEnumerable)
                {                    
                    // cache nested metrics
                    IEnumerable<MetricItem> metricItemValue = (value as System.Collections.IEnumerable).OfType<MetricItem>();
                    if (metricItemValue != null)
                    {
                        foreach (MetricItem item in metricItemValue)
                        {
                            MetricEntry innerEntry = CacheMetric(item);
                            if (innerEntry != null)
                            {
                                entries.Add(innerEntry);
                            }
                        }
                    }
                }
                else
                {
                    // create fields
                    MetricField field = new MetricField();
                    field.FieldName = property.Name;
                    field.FieldValue = this.ConvertValue(value); 

                    if (field.FieldValue != null)
                    { 
                        fields.Add(field);
                    }
                }
            }

            result.Field = fields.ToArray();
            result.MetricEntry1 = entries.ToArray();

            return result;
        }

        #endregion 
    }
}
