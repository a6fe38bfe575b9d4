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
            Action<IObservable<LogEvent>> configureObservers,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            LoggingLevelSwitch levelSwitch = null)
        {
            if (sinkConfiguration == null) throw new ArgumentNullException(nameof(sinkConfiguration));
            if (configureObservers == null) throw new ArgumentNullException(nameof(configureObservers));
            var sink = new ObservableSink();
            configureObservers(sink);
            return sinkConfiguration.Sink(sink, restrictedToMinimumLevel, levelSwitch);
        }
    }
}

namespace Serilog.Sinks.Observable
{
    /// <summary>
    /// Each event goes to every observer on the logging thread; observer failures are gathered and
    /// rethrown together. Disposing completes the observers.
    /// </summary>
    public class ObservableSink : ILogEventSink, IObservable<LogEvent>, IDisposable
    {
        private readonly object _sync = new object();
        private List<IObserver<LogEvent>> _observers = new List<IObserver<LogEvent>>();

        public IDisposable Subscribe(IObserver<LogEvent> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            lock (_sync)
            {
                // Copy on write, so Emit can walk its snapshot without holding the lock.
                _observers = new List<IObserver<LogEvent>>(_observers) { observer };
            }
            return new Unsubscriber(this, observer);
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

        public void Dispose()
        {
            List<IObserver<LogEvent>> observers;
            lock (_sync)
            {
                observers = _observers;
                _observers = new List<IObserver<LogEvent>>();
            }
            foreach (var observer in observers)
            {
                observer.OnCompleted();
            }
        }

        private void Unsubscribe(IObserver<LogEvent> observer)
        {
            lock (_sync)
            {
                var observers = new List<IObserver<LogEvent>>(_observers);
                observers.Remove(observer);
                _observers = observers;
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly ObservableSink _sink;
            private readonly IObserver<LogEvent> _observer;

            public Unsubscriber(ObservableSink sink, IObserver<LogEvent> observer)
            {
                _sink = sink;
                _observer = observer;
            }

            public void Dispose() => _sink.Unsubscribe(_observer);
        }
    }
}
