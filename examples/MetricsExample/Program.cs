/*
 * Fills the shared Configuration before the engine is built, sends console logging through NLog,
 * records two items, sends them, and lists whatever files reached the service folder. The service
 * address here is a local folder, not a URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Intuit.Applications.TI.Core;
using Intuit.Applications.TI.Core.Interfaces;
using Intuit.Applications.TI.Engine.Metrics;
using NLog;

// Records two metric items into <folder>/cache, sends them, and prints the payload that reached <folder>/service.
string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "metrics-example");
Configuration.Instance.CustomerAccountNumber = "1234567";
Configuration.Instance.CustomerZipcode = "92122";
Configuration.Instance.Product = ProductType.TurboIncome;
Configuration.Instance.LogMetrics = true;
// CreateDirectory makes both the root and cache folders if missing and returns the absolute path,
// so MetricDataPath is never empty here.
Configuration.Instance.MetricDataPath = Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;
Configuration.Instance.DESServiceURL = Path.Combine(folder, "service");

NLog.Config.LoggingConfiguration logging = new NLog.Config.LoggingConfiguration();
logging.AddRuleForAllLevels(new NLog.Targets.ConsoleTarget("console"));
LogManager.Configuration = logging;

IMetrics metrics = new MetricsEngine(new EngineDependencies());
metrics.AddMetric(new ExampleMetric { FormName = "1040", Succeeded = true, SubmittedAt = DateTime.Now });
// SubmittedAt is left at DateTime.MinValue; the tests show such default values and nulls left out
// of the written fields.
metrics.AddMetric(new ExampleMetric
{
    FormName = "W-2",
    Succeeded = false,
    Pages = new List<ExampleMetric> { new ExampleMetric { FormName = "W-2 page 1" } },
});
metrics.SendMetrics();

foreach (string payload in Directory.GetFiles(Configuration.Instance.DESServiceURL))
{
    Console.WriteLine(File.ReadAllText(payload));
}

[MetricItemType(MetricItemType.SubmitMetric)]
public class ExampleMetric : MetricItem
{
    public string FormName { get; set; }

    public bool Succeeded { get; set; }

    public DateTime SubmittedAt { get; set; }

    public List<ExampleMetric> Pages { get; set; }
}
