/*
 * Collects the cached metric XML files from the configured metric data directory, merges their
 * entries into one payload stream for sending, and deletes them afterwards. Each instance lists
 * the files only once. ReadMetrics blanks the slot of any file it could not read, so
 * TotalMetricsSendable and DeleteMetrics then skip those files and leave them on disk for a later
 * pass.
 */
using System;
using Intuit.Applications.TI.Core;
using Intuit.Applications.TI.Core.Util;
using Intuit.Applications.TI.Engine.Metrics.Payload;
using NLog;
using System.IO;
using System.Collections.Generic;

namespace Intuit.Applications.TI.Engine.Metrics
{
    public class MetricReader
    {
        private static Logger _Logger = LogManager.GetCurrentClassLogger();

        private string[] _CachedFileNames = null;
        private Stream   _CachedStream    = null;

        /// <summary>
        /// Lists "*.xml" files on first access only; files written after that are not seen by this
        /// instance.
        /// </summary>
        public string[] CachedFileNames
        {
            get
            {
                if (this._CachedFileNames == null)
                {
                    this._CachedFileNames = System.IO.Directory.GetFiles(Configuration.Instance.MetricDataPath, "*.xml");
                }

                return this._CachedFileNames;
            }
        }

        public int TotalMetricsCached
        {
            get
            {
                return this.CachedFileNames.Length;
            }
        }

        /// <summary>
        /// Counts the slots that ReadMetrics has not blanked. With 5 files of which 1 failed to
        /// read, this gives 4 while TotalMetricsCached gives 5.
        /// </summary>
        public int TotalMetricsSendable
        {
            get
            {
                int cached = 0;

                foreach (string fileName in this.CachedFileNames)
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }
                    ++cached;
                }

                return cached;
            }
        }

        public Stream CachedStream
        {
            get
            { 
                return this._CachedStream;
            }
        }

        /// <summary>
        /// If ReadMetrics was never called, no slot is blank and every listed file is deleted.
        /// </summary>
        public void DeleteMetrics()
        {
            foreach (string fileName in this.CachedFileNames)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                File.Delete(fileName);
            }
        }

        public void ReadMetrics()
        {
            // retrieve the cached files into a single metrics xml object that can be to the service proxy 
            List<MetricEntry> metricEntries = new List<MetricEntry>();
            for (int c = 0; c < this.CachedFileNames.Length; c++)
            {
                string fileName = this.CachedFileNames[c];
                try
                {
                    // Any exception from reading this file lands in the catch below, which blanks
                    // the slot so the file is neither counted nor deleted.
                    Payload.Metrics metric = (Payload.Metrics)SerializeHelper.Deserialize(fileName, typeof(Payload.Metrics));
                    metricEntries.AddRange(metric.MetricEntry);
                }
                catch (Exception e)
                {
                    // If a file is locked exclude it and leave it to be processed the next time 
                    this.CachedFileNames[c] = null;

                    _Logger.ErrorException("Unable to read metric cache.", e);
                }
            }

            Payload.Metrics metrics = new Payload.Metrics();
            metrics.CAN = Configuration.Instance.CustomerAccountNumber;
            metrics.MetricEntry = metricEntries.ToArray();

            // write to the stream
            if (metrics.MetricEntry != null && metrics.MetricEntry.Length > 0)
            {
                // The stream is rewound to 0 so the next reader gets the XML from the start. It
                // stays null when no entries were gathered, which callers treat as nothing to
                // send.
                this._CachedStream = new MemoryStream();
                SerializeHelper.Serialize(this._CachedStream, metrics);
                this._CachedStream.Seek(0, SeekOrigin.Begin);
            }
            else
            {
                this._CachedStream = null;
            }
        }
    }
}
