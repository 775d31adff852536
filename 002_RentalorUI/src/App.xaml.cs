using System.Windows;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace Rentalor.UI
{
    public partial class App : Application
    {
        /// <summary>
        /// Usage data; no instrumentation key is configured here.
        /// </summary>
        public static TelemetryClient Telemetry { get; private set; } = new TelemetryClient(new TelemetryConfiguration());
    }
}
