/*
 * Exercises MetricsEngine end to end against real folders. Each test instance gets a fresh
 * temporary folder: its cache subfolder is MetricDataPath, its service subfolder is the DES
 * address, and Dispose deletes the whole folder. Items are recorded through IMetrics. The cached
 * *.xml files and the files in the service folder are then read back as Payload.Metrics to check
 * what was stored and what was sent. The constructor resets the shared Configuration, so each test
 * starts from the same values whatever the previous test changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intuit.Applications.ServiceProxy;
using Intuit.Applications.TI.Core;
using Intuit.Applications.TI.Core.Interfaces;
using Intuit.Applications.TI.Core.Util;
using Intuit.Applications.TI.Engine.Metrics.Payload;
using Xunit;

namespace Intuit.Applications.TI.Engine.Metrics.Tests
{
    /// <summary>
    /// Written as a ReviewMetric entry; its Images list is the nested-entry case that the first
    /// test checks.
    /// </summary>
    [MetricItemType(MetricItemType.ReviewMetric)]
    public class ReviewItem : MetricItem
    {
        public string Name { get; set; }
        public bool Done { get; set; }
        public string Note { get; set; }
        public DateTime When { get; set; }
        public List<ImageItem> Images { get; set; }
    }

    [MetricItemType(MetricItemType.ImageMetric)]
    public class ImageItem : MetricItem
    {
        public int Page { get; set; }
    }

    // Configuration and the factory's settings are shared: the tests of this one class run one at a time.
    public class MetricsEngineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own folder.
        /// </summary>
        private readonly string _Folder = Directory.CreateTempSubdirectory().FullName;
        private readonly IMetrics _Engine;
        private readonly EngineDependencies _Dependencies = new EngineDependencies();

        public MetricsEngineTests()
        {
            Environment.SetEnvironmentVariable("TIMETRICINTERVAL", null);
            Configuration.Instance.CustomerAccountNumber = "CAN1";
            Configuration.Instance.CustomerZipcode = "92122";
            Configuration.Instance.Product = ProductType.TurboIncome;
            Configuration.Instance.LogMetrics = true;
            Configuration.Instance.MetricDataPath = Directory.CreateDirectory(Path.Combine(this._Folder, "cache")).FullName;
            // Only a path: the service folder is not created here, which is why Sent checks
            // Directory.Exists.
            Configuration.Instance.DESServiceURL = Path.Combine(this._Folder, "service");
            this._Engine = new MetricsEngine(this._Dependencies);
        }

        public void Dispose()
        {
            Directory.Delete(this._Folder, true);
        }

        /// <summary>
        /// Only *.xml files are returned, so the Metrics.lck lock file in the same folder never
        /// appears.
        /// </summary>
        private string[] Cached()
        {
            return Directory.GetFiles(Configuration.Instance.MetricDataPath, "*.xml");
        }

        /// <summary>
        /// Deserialize throws on a malformed file, so the corrupt-file test does not pass the cache
        /// listing through Read.
        /// </summary>
        private static Payload.Metrics[] Read(string[] files)
        {
            return files.Select(f => (Payload.Metrics)SerializeHelper.Deserialize(f, typeof(Payload.Metrics))).ToArray();
        }

        private Payload.Metrics[] Sent()
        {
            string service = Configuration.Instance.DESServiceURL;
            // Returns an empty array when nothing was ever submitted, because the service folder
            // is created only on submission.
            return Directory.Exists(service) ? Read(Directory.GetFiles(service)) : new Payload.Metrics[0];
        }

        /// <summary>
        /// Adds count ImageItem entries, with Page 0 up to count-1, each through its own AddMetric
        /// call.
        /// </summary>
        private void AddItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                this._Engine.AddMetric(new ImageItem { Page = i });
            }
        }

        [Fact]
        public void AddMetricsWritesOneFilePerItemWithFieldsAndNestedEntries()
        {
            this._Engine.AddMetrics(new List<MetricItem>
            {
                new ReviewItem { Name = "1040", Done = true, Note = null, When = DateTime.MinValue, Images = new List<ImageItem> { new ImageItem { Page = 2 } } },
                new ImageItem { Page = 7 },
            });

            Payload.Metrics[] files = Read(this.Cached());
            Assert.Equal(2, files.Length);
            Assert.All(files, m => Assert.Equal("CAN1", m.CAN));
            // Single throws unless a file holds exactly one entry, which confirms one file per
            // item.
            MetricEntry[] entries = files.Select(m => m.MetricEntry.Single()).ToArray();

            MetricEntry review = entries.Single(e => e.MetricType == MetricType.ReviewMetric);
            // Note is null and When is DateTime.MinValue, and neither appears; only Name and Done
            // become fields, the bool as lowercase true, while Images is not a field at all.
            Assert.Equal(new[] { "Name=1040", "Done=true" }, review.Field.Select(f => f.FieldName + "=" + f.FieldValue));
            // The nested ImageItem becomes a child entry with its own type and its Page value as
            // its only field.
            MetricEntry nested = Assert.Single(review.MetricEntry1);
            Assert.Equal(MetricType.ImageMetric, nested.MetricType);
            Assert.Equal("2", Assert.Single(nested.Field).FieldValue);

            MetricEntry image = entries.Single(e => e.MetricType == MetricType.ImageMetric);
            Assert.Equal("7", Assert.Single(image.Field).FieldValue);
        }

        [Fact]
        public void AddMetricWritesNothingWhenLogMetricsIsOff()
        {
            // Set after construction; the next test's constructor turns it back on.
            Configuration.Instance.LogMetrics = false;

            this.AddItems(1);

            Assert.Empty(this.Cached());
        }

        [Fact]
        public void SendMetricsSubmitsTheCacheOnceThenWaitsForTheInterval()
        {
            this.AddItems(3);

            this._Engine.SendMetrics();

            // Three items give one payload file with three entries, the cache is emptied, and the
            // status counter reads 3.
            Assert.Equal(3, Assert.Single(this.Sent()).MetricEntry.Length);
            Assert.Empty(this.Cached());
            Assert.Equal(3, MetricStatusInfoProvider.Read().MetricsSubmitted);

            // A second send right after the first submits nothing new: still one payload file, and
            // the new item stays cached.
            this.AddItems(1);
            this._Engine.SendMetrics();

            Assert.Single(this.Sent());
            Assert.Single(this.Cached());
        }

        #region Fault paths

        [Fact]
        public void SendMetricsWithoutZipCodeSubmitsNothingAndDoesNotThrow()
        {
            this.AddItems(1);
            // Cleared after adding, so the item is cached; the test passes only if SendMetrics
            // submits nothing and does not throw.
            Configuration.Instance.CustomerZipcode = string.Empty;

            this._Engine.SendMetrics();

            Assert.Empty(this.Sent());
        }

        [Fact]
        public void SendMetricsSendsNothingWhileTheLockIsHeld()
        {
            this.AddItems(1);
            string lockFile = Path.Combine(Configuration.Instance.MetricDataPath, Constants.MetricsLockFileName);
            // Holds the lock file open without sharing during the send and releases it only
            // afterwards.
            FileStream held = LockFileUtilities.ObtainFileLock(lockFile);

            this._Engine.SendMetrics();
            LockFileUtilities.RemoveFileLock(held, lockFile);

            Assert.Empty(this.Sent());
            Assert.Single(this.Cached());
        }

        [Fact]
        public void SendMetricsLeavesACorruptCacheFileOutAndOnDisk()
        {
            this.AddItems(1);
            string corrupt = Path.Combine(Configuration.Instance.MetricDataPath, "corrupt.xml");
            // An unclosed element, so reading this file as XML fails.
            File.WriteAllText(corrupt, "<Metrics");

            this._Engine.SendMetrics();

            // Only the valid item is sent; the corrupt file is neither sent nor deleted, and the
            // counter counts just one entry.
            Assert.Single(Assert.Single(this.Sent()).MetricEntry);
            Assert.Equal(new[] { corrupt }, this.Cached());
            Assert.Equal(1, MetricStatusInfoProvider.Read().MetricsSubmitted);
        }

        [Fact]
        public void SendMetricsGoesThroughTheServiceProxyOverride()
        {
            RecordingProxy proxy = new RecordingProxy();
            // Set after the engine is built, so the engine must look at the dependency object
            // after construction.
            this._Dependencies.ServiceProxyOverride = proxy;
            this.AddItems(2);

            this._Engine.SendMetrics();

            Assert.Empty(this.Sent());
            // Nothing reaches the service folder; the proxy gets one payload holding both items,
            // with the account number as a CAN attribute.
            Assert.Contains("CAN=\"CAN1\"", Assert.Single(proxy.Payloads));
        }

        /// <summary>
        /// Keeps payloads in memory; Authenticate accepts any license and does nothing.
        /// </summary>
        private class RecordingProxy : IServiceProxy
        {
            public List<string> Payloads { get; } = new List<string>();

            public void Authenticate(ILicenseProxy license)
            {
            }

            public void SubmitMetrics(string metricsPayload)
            {
                this.Payloads.Add(metricsPayload);
            }
        }

        #endregion
    }
}
