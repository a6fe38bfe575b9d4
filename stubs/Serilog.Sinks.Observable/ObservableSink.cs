// Stand-in for Serilog.Sinks.Observable: a sink that hands every event, synchronously, to its observers.
using System;
using System.Collections.Generic;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.Observable;

namespace Serilog
{
    public static class ObservableLoggerConfigurationExtensions
    {
        /// <summary>Runs <paramref name="configureObservers"/> once, now, with the sink's observable.</summary>
        public static LoggerConfiguration Observers(this LoggerSinkConfiguration sinkConfiguration,
            Action<IObservable<LogEvent>> configureObservers)
        {
            var sink = new ObservableSink();
            configureObservers(sink);
            return sinkConfiguration.Sink(sink);
        }
    }
}

namespace Serilog.Sinks.Observable
{
    /// <summary>
    /// Each event goes to every observer on the logging thread; observer failures are gathered and
    /// rethrown together. Observers stay subscribed for the sink's lifetime.
    /// </summary>
    public class ObservableSink : ILogEventSink, IObservable<LogEvent>
    {
        private readonly object _sync = new object();
        private List<IObserver<LogEvent>> _observers = new List<IObserver<LogEvent>>();

        /// <summary>Adds <paramref name="observer"/>; the returned subscription's Dispose does nothing.</summary>
        public IDisposable Subscribe(IObserver<LogEvent> observer)
        {
            lock (_sync)
            {
                // Copy on write, so Emit can walk its snapshot without holding the lock.
                _observers = new List<IObserver<LogEvent>>(_observers) { observer };
            }
            return NoSubscription.Instance;
        }

        public void Emit(LogEvent logEvent)
        {
            List<Exception> errors = null;
            foreach (var observer in _observers)
            {
                try
                {
                    observer.OnNext(logEvent);
                }
                catch (Exception ex)
                {
                    (errors ??= new List<Exception>()).Add(ex);
                }
            }
            if (errors != null) throw new AggregateException(errors);
        }

        /// <summary>What Subscribe returns: IObservable requires a subscription, and nothing disposes it.</summary>
        private sealed class NoSubscription : IDisposable
        {
            public static readonly NoSubscription Instance = new NoSubscription();

            public void Dispose()
            {
            }
        }
    }
}
