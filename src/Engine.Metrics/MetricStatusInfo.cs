/*
 * Keeps the time of the last metrics send and the count submitted in an XML file named after the
 * customer account number, in the metric data directory. Reads and writes are retried up to five
 * times, 250 ms apart, so a file briefly held elsewhere does not fail the call. Read never returns
 * null: it falls back to a fresh instance whose LastMetricsSend is DateTime.MinValue.
 */
using System;
using System.Xml.Serialization;
using Intuit.Applications.TI.Core.Exceptions;
using Intuit.Applications.TI.Core.Util;
using NLog;

namespace Intuit.Applications.TI.Engine.Metrics
{
    public class MetricStatusInfo
    {
        public DateTime LastMetricsSend { get; set; }

        public int MetricsSubmitted { get; set; }
    }

    public sealed class MetricStatusInfoProvider
    {
        private static Logger _Logger = LogManager.GetCurrentClassLogger();

        public static string GetFilename()
        {
            // Example: account number "123" gives "123MetricCheckInfo.TI" inside the metric data
            // path.
            return System.IO.Path.Combine(Core.Configuration.Instance.MetricDataPath, Core.Configuration.Instance.CustomerAccountNumber + "MetricCheckInfo.TI");
        }

        #region Private 

        /// <summary>
        /// Opening with FileShare.ReadWrite lets the read go ahead while others hold the file open.
        /// Any failure, including bad XML, is logged and reported as null so Read can retry.
        /// </summary>
        private static MetricStatusInfo DoRead()
        {
            MetricStatusInfo metricStatusInfo = new MetricStatusInfo();
            try
            {
                using (System.IO.FileStream reader = new System.IO.FileStream(MetricStatusInfoProvider.GetFilename(), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    XmlSerializer serializer = new XmlSerializer(metricStatusInfo.GetType());
                    metricStatusInfo = (MetricStatusInfo)serializer.Deserialize(reader);
                    return metricStatusInfo;
                }
            }
            catch (Exception e)
            {
                _Logger.ErrorException("Failed reading metric status info.", e);
                return null; // didn't read
            }
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, so each save replaces the whole record.
        /// Failures are logged and reported as false.
        /// </summary>
        private static bool DoSave(MetricStatusInfo metricStatusInfo)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(metricStatusInfo.GetType());
                using (System.IO.FileStream writer = new System.IO.FileStream(MetricStatusInfoProvider.GetFilename(), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                {
                    serializer.Serialize(writer, metricStatusInfo);
                    return true;
                }
            }
            catch (Exception e)
            {
                _Logger.ErrorException("Failed reading metric status info.", e);
                return false;
            }        
        }        

        #endregion

        #region Public 

        public static MetricStatusInfo Read()
        {
            MetricStatusInfo metricStatusInfo  = null;

            string fileName = MetricStatusInfoProvider.GetFilename();
            // A missing file is not an error; it goes straight to the default instance below.
            // Otherwise there is one attempt plus four more after 250 ms sleeps, about one second
            // of waiting at most.
            if (System.IO.File.Exists(fileName))
            {
                metricStatusInfo = DoRead();
                if (metricStatusInfo == null)
                {
                    for (int i = 1; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(250);
                        metricStatusInfo = DoRead();
                        if (metricStatusInfo != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (metricStatusInfo == null)
            {
                metricStatusInfo = new MetricStatusInfo();
            }

            return metricStatusInfo;
        }

        /// <summary>
        /// Uses the same schedule as Read: up to five attempts with four 250 ms pauses. False means
        /// every attempt failed.
        /// </summary>
        public static bool Save(MetricStatusInfo metricStatusInfo)
        {
            if (!MetricStatusInfoProvider.DoSave(metricStatusInfo))
            {
                for (int i = 1; i < 5; i++)
                {
                    System.Threading.Thread.Sleep(250);
                    if (MetricStatusInfoProvider.DoSave(metricStatusInfo))
                    { 
                        return true; 
                    }
                }
                return false;
            }
            else
            {
                return true; 
            }        
        }

        #endregion
    }
}
