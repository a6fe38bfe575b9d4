using System;
using System.Windows.Threading;

namespace UILib.Utils
{
    public class DebounceDispatcher
    {
        DispatcherTimer timer;
        Action<Object> _timerAction;
        Object _timerParm;

        public DebounceDispatcher(DispatcherPriority priority = DispatcherPriority.Normal, Dispatcher disp = null)
        {
            // Set a year back so that it never looks recent; the rest of the class does not read
            // it.
            TimerStarted = DateTime.UtcNow.AddYears(-1);

            // Without a dispatcher given, the timer is tied to the calling thread's dispatcher, so
            // the instance should be built on the UI thread.
            if (disp == null)
                disp = Dispatcher.CurrentDispatcher;

            timer = new DispatcherTimer(priority, disp);
            timer.Tick += Timer_Tick;
        }
        DateTime TimerStarted { get; set; }

        /// <summary>
        /// Debounces an Action<t> action by the given interval in Milliseconds
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="action"></param>
        /// <param name="param"></param>
        public void Debounce(int interval, Action<Object> action , Object param = null)
        { 
            // Each call drops any action still pending and restarts the interval. For example,
            // calls at 0 ms and 200 ms with 300 ms run only the second action, at 500 ms.
            CleanUpTimer();
            _timerAction = action;
            _timerParm = param;

            // A negative interval makes the DispatcherTimer throw.
            timer.Interval = TimeSpan.FromMilliseconds(interval);
            timer.Start();
        }

        /// <summary>
        /// Cancels the pending action, if there is a timer
        /// </summary>
        /// <returns></returns>
        public bool Cancel()
        {
            // Always true after construction, since timer is never set back to null.
            if (timer == null)
                return false;

            CleanUpTimer();

            return true;
        }

        /// <summary>
        /// Timer Tick Handler for the Timer Action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (timer == null)
                return;

            // Stops before running, so the action fires once per Debounce call rather than on
            // every interval.
            timer.Stop();
            try
            {
                if (_timerAction != null)
                    _timerAction.Invoke(_timerParm);
            }
            catch { }
            finally
            {
                CleanUpTimer();
            }
        }

        private void CleanUpTimer(){
            if (timer == null)
                return;

            timer.Stop();
            _timerAction = null;
            _timerParm = null;
        }
    }
}
