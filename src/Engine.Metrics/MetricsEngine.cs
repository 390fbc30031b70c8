/*
 * Front end for metrics: added items are cached to disk at once, and SendMetrics uploads the cache
 * when the interval has passed or the cache has grown too large by file count or payload size. A
 * send holds an in-process lock plus a lock file and reads the saved status. It opens a session
 * only when there is a payload, then deletes the read files and records the send time and file
 * count.
 */
using System;
using System.IO;
using Intuit.Applications.TI.Core;
using Intuit.Applications.TI.Core.Util;
using NLog;
using System.Collections.Generic;
using Intuit.Applications.TI.Core.Exceptions;

namespace Intuit.Applications.TI.Engine.Metrics
{
    public class MetricsEngine : Intuit.Applications.TI.Core.Interfaces.IMetrics
    {
        private static Logger _Logger = LogManager.GetCurrentClassLogger();

        private const int DEFAULT_SEND_INTERVAL = 120;
        private const int DEFAULT_MAX_CACHED_FILES = 100;
        private const int DEFAULT_MAX_CACHED_SIZE = 1024 * 100; //100k

        private static object _ThreadLock = new object();

        private EngineDependencies _Dependencies = null;
        private MetricServices _Services = null;

        #region CTOR

        public MetricsEngine()
        {
        }

        public MetricsEngine(EngineDependencies dependencies) 
        {
            AssertHelper.NotNull(dependencies, "dependencies", "");
            AssertHelper.NotNull(dependencies, "dependecies.Metrics", "");

            this._Dependencies = dependencies;
        }

        #endregion

        #region Private

        /// <summary>
        /// Unset, empty or non-integer values of TIMETRICINTERVAL fall back to 120 minutes. Any
        /// integer is accepted, so "0" lets the time check pass on almost every call.
        /// </summary>
        private int GetSendInterval() 
        {
            int sendInterval = DEFAULT_SEND_INTERVAL;
            try
            {
                string env = Environment.GetEnvironmentVariable("TIMETRICINTERVAL");
                if (!string.IsNullOrEmpty(env))
                {
                    sendInterval = Convert.ToInt32(env);
                }
            }
            catch
            {
                sendInterval = DEFAULT_SEND_INTERVAL;
            }

            return sendInterval;
        }

        /// <summary>
        /// A null proxy override makes MetricServices create and authenticate its own proxy.
        /// Configuration and internet connectivity are checked before that happens.
        /// </summary>
        private void BeginSession()
        {
            this._Services = new MetricServices(this._Dependencies.ServiceProxyOverride);
            this.ValidateSelf();
            this._Services.BeginSession(); 
        }

        private void ValidateSelf()
        {
            if (this._Services == null)
            {
                throw new NullReferenceException("JobEngine requires a valid, non-null ServiceProxy"); 
            }

            Configuration.Instance.ValidateCommonValues();

            if (!WinApi.IsConnectedToInternet())
            {
                throw new NotConnectedToInternetException(@"An internet connection is required to use this program. Please connect to the internet and start the program."); 
            }
        }

        #endregion
    
        #region Public

        public void AddMetric(MetricItem metric)
        {
            IList<MetricItem> metrics = new List<MetricItem>();
            metrics.Add(metric);

            this.AddMetrics(metrics);
        }

        /// <summary>
        /// Does nothing when metric logging is off. Every exception is logged and swallowed, so
        /// adding metrics never fails the caller.
        /// </summary>
        public void AddMetrics(IList<MetricItem> metrics)
        {
            try
            {
                if (!Configuration.Instance.LogMetrics)
                { 
                    return;
                }

                AssertHelper.NotNull(metrics, "metrics", "");

                MetricWriter writer = new MetricWriter();
                writer.WriteMetrics(metrics);
            }
            catch (Exception e)
            {
                _Logger.ErrorException("A problem occurred adding metrics.", e);
            }
        }

        #endregion

        /// <summary>
        /// Checks run cheapest first: elapsed time, then file count, then payload size. Example
        /// with the default 120 minutes: a last send at 10:00 and now 11:30 give a threshold of
        /// 12:00, so time fails; 150 files exceeds 100 and sends; with 40 files the payload is
        /// built and sends only if above 102400 bytes. A fresh status holds DateTime.MinValue, so
        /// the first time check passes.
        /// </summary>
        private bool CanSendMetrics(MetricStatusInfo metricStatusInfo, MetricReader reader)
        {
            AssertHelper.NotNull(metricStatusInfo, "metricStatusInfo", "");

            bool canSend = false;

            // Check time
            DateTime now = DateTime.Now.ToUniversalTime();
            DateTime lastSend = metricStatusInfo.LastMetricsSend.AddMinutes(GetSendInterval()).ToUniversalTime();
            canSend = (DateTime.Compare(now, lastSend) > 0);

            // Check cache
            if (!canSend)
            {
                canSend = (reader.TotalMetricsCached > DEFAULT_MAX_CACHED_FILES);

                if (!canSend)
                {
                    // The stream built here stays on the reader, so SendMetrics reuses it instead
                    // of reading twice.
                    reader.ReadMetrics(); // read to see if we can create a stream of metrics not too large. 
                    canSend = (reader.CachedStream != null && reader.CachedStream.Length > DEFAULT_MAX_CACHED_SIZE);
                }
            }

            return canSend;
        }

        /// <summary>
        /// Check if the metrics condition to send is met. If so, send the metrics that currently exist.
        /// </summary>
        public void SendMetrics()
        {
            lock (_ThreadLock)
            {
                // The static lock covers threads in this process, and the lock file is a second
                // guard. When ObtainFileLock returns null, nothing is sent or recorded.
                string metricLockFile = Path.Combine(Configuration.Instance.MetricDataPath, Constants.MetricsLockFileName);
                FileStream lockStream = LockFileUtilities.ObtainFileLock(metricLockFile);
                try
                {
                    if (lockStream != null)
                    {
                        MetricStatusInfo metricStatusInfo = MetricStatusInfoProvider.Read();

                        MetricReader reader = new MetricReader();
                        if (CanSendMetrics(metricStatusInfo, reader))
                        {
                            // The stream is still null when the time or file-count check decided
                            // the send, since ReadMetrics ran only for the size check.
                            if (reader.CachedStream == null)
                            {
                                reader.ReadMetrics(); 
                            }

                            if (reader.CachedStream != null)
                            {
                                try
                                {
                                    this.BeginSession();
                                    this._Services.SendMetrics(reader.CachedStream);
                                }
                                catch (Exception e)
                                {
                                    _Logger.ErrorException("Failed to send metrics.", e);
                                }

                                // This sits after the try/catch, so the read files are removed
                                // whether the send succeeded or was only logged as failed.
                                // Unreadable files stay for the next pass.
                                reader.DeleteMetrics();
                            }

                            // updating the metric status info
                            metricStatusInfo.LastMetricsSend = DateTime.Now.ToUniversalTime();
                            // The time is recorded even when no entries were found, which restarts
                            // the interval. The count is the number of readable files in the
                            // reader's snapshot.
                            metricStatusInfo.MetricsSubmitted = reader.TotalMetricsSendable;
                            if (!MetricStatusInfoProvider.Save(metricStatusInfo))
                            {
                                throw new InvalidOperationException("Unable to update metric status information.  There was problem saving the file."); 
                            }
                        }
                    }
                }
                finally
                {
                    // Runs in the finally block, so the lock is handed back even when saving the
                    // status throws.
                    if (lockStream != null)
                    {
                        // Done with lock file, Release lock time! 
                        LockFileUtilities.RemoveFileLock(lockStream, metricLockFile);
                    }
                }            
            }
        }        
    }
}
