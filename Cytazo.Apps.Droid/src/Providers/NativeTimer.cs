/*
 * Raises TimerElapsed every given number of seconds until stopped, using one System.Timers.Timer
 * at a time. StartTimer replaces any running timer, and StopTimer detaches and disposes it.
 * Elapsed runs on a thread-pool thread.
 */
using System;
using System.Timers;
using Cytazo.Apps.Interfaces;

namespace Cytazo.Apps.Droid.Providers
{
    public class NativeTimer : INativeTimer
    {
        private Timer _timer;
        private int _timeInSeconds;

        public event EventHandler<EventArgs> TimerElapsed;

        public NativeTimer()
        {

        }

        /// <summary>
        /// Restarts with the last interval, but only while a timer exists. After StopTimer it does
        /// nothing.
        /// </summary>
        public void ResetTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                StartTimer(_timeInSeconds);
            }
        }

        public void StartTimer(int timeInSeconds)
        {
            // Zero means the default, so StartTimer(0) fires every 5000 ms.
            if (timeInSeconds == 0)
            {
                timeInSeconds = 5;
            }

            _timeInSeconds = timeInSeconds;

            // Starting again stops the old timer before it is replaced.
            StopTimer();
            _timer = new Timer(timeInSeconds * 1000); 

            _timer.Elapsed += Timer_Elapsed;

            _timer.Enabled = true;

        }

        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TimerElapsed?.Invoke(this, EventArgs.Empty);
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= Timer_Elapsed;
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
