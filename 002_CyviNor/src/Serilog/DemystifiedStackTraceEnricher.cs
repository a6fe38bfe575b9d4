/*
 * Adds a Serilog enricher that calls Demystify on each logged exception; the extension returns
 * null when given a null configuration.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    public static class LoggerEnrichmentConfigurationExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]        
        public static LoggerConfiguration WithDemystifiedStackTraces(this LoggerEnrichmentConfiguration enrichmentConfiguration)
        {
            return enrichmentConfiguration?.With(new DemystifiedStackTraceEnricher());
        }
    }

    public class DemystifiedStackTraceEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // The result is discarded and no property is created, so the enricher relies on
            // Demystify changing the exception itself.
            logEvent?.Exception?.Demystify();
        }
    }
}
