/*
 * Runs delegate callbacks on a timer through a coroutine started by CoroutinesInvoker. onStart
 * fires at once, onTime fires each time the interval passes, and onEnd fires after the given count
 * of ticks.
 */
using System.Collections;
using UnityEngine;

namespace Refugees.Common.Helpers
{
    public class TimerEvent
    {
        public delegate void TIMED_EVENT_ACTION();

        public TIMED_EVENT_ACTION onTime;
        public TIMED_EVENT_ACTION onStart;
        public TIMED_EVENT_ACTION onEnd;

        bool _didStart;
        float _time;
        int _count;
        int _counter;
        /// <summary>
        /// Cancel increments this. A running _process keeps the value it started with and stops
        /// once the two differ, so a Cancel followed by a new Start leaves only the new coroutine
        /// running.
        /// </summary>
        int _generation;

        public TimerEvent()
        {
            _didStart = false;
        }

        public TimerEvent(TIMED_EVENT_ACTION action) : this()
        {
            onTime = action;
        }

        /// <summary>
        /// Calls made while the timer is running are ignored. Start(2, 3) fires onTime after more
        /// than 2, 4 and 6 seconds of game time, then onEnd. A count of zero or less never equals
        /// the counter, so onTime repeats until Cancel.
        /// </summary>
        public void Start(float time, int count = 1)
        {
            if (_didStart)
                return;

            _didStart = true;
            _time = time;
            _count = count;
            _counter = 0;
            
            CoroutinesInvoker.InvokeCoroutine(_process());
        }

        public void Cancel()
        {
            if (!_didStart)
                return;

            _didStart = false;
            _generation++;
        }

        IEnumerator _process()
        {
            int generation = _generation;

            if (onStart != null)
            {
                onStart();
            }

            float startTime = Time.time;

            while (_didStart && generation == _generation)
            {
                // Checked once per frame against Time.time, so each tick lands on the first frame
                // past the interval, and the next interval counts from that frame.
                if(Time.time > (startTime + _time))
                {
                    if (onTime != null)
                        onTime();

                    startTime = Time.time;

                    if (++_counter == _count)
                    {
                        // Cancel runs before onEnd, so onEnd may call Start again to rerun the
                        // timer.
                        Cancel();
                        if (onEnd != null)
                            onEnd();

                        yield break;
                    }
                }
                
                yield return null;
            }
        }
    }
}
