/*
 * Static debug helper that keeps an in-memory log, notifies print listeners, and samples process
 * CPU and memory on a background thread. Init creates a hidden helper object whose
 * OnApplicationQuit calls Terminate, captures the current process and starts the sampling thread.
 * The getters return whatever the thread or GetUsedRAM last wrote.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using Refugees.Config;
using Refugees.Game;

namespace Refugees.Util
{
    public static class RDEBUG
    {
        public delegate void LOG_PRINTED(string value);

        static _rdebuger _unityHelper;

        static List<string> log = new List<string>();

        /// <summary>
        /// Sampling period in milliseconds, also used as the divisor for CPU usage.
        /// </summary>
        public static int refreshPerfomanceFrequency = 2000;


        static double _cpuLastMiliseconds;
        static float _cpuUsage;
        static float _ramUsage;


        static bool _refreshingPerfomance = false;
        static bool _runPerfomanceCounter = false;

        static Thread _perfomanceCounterThread;

        static Process _unityProcess;

        static LOG_PRINTED _onPrinted;

        public static void Init()
        {
            _unityHelper = new GameObject("_rdebug_").AddComponent<_rdebuger>();
            GameObject.DontDestroyOnLoad(_unityHelper.gameObject);

            _unityProcess = Process.GetCurrentProcess();
            _runPerfomanceCounter = true;

            _perfomanceCounterThread = new Thread(CountPerfomance);
            _perfomanceCounterThread.Start();
        }

        public static void AddPrintListener(LOG_PRINTED onPrinted)
        {
            _onPrinted += onPrinted;
        }

        public static void RemovePrintListener(LOG_PRINTED onPrinted)
        {
            _onPrinted -= onPrinted;
        }

        public static void LOG(string format, params object[] args)
        {
            System.DateTime now = System.DateTime.Now;
            // Each entry is a header with the short local time, then a newline, then the formatted
            // message; RefugeesGame.Log receives the raw format and arguments instead.
            string nowStr = string.Format("Refugees : {0}\n", now.ToShortTimeString());
            nowStr += string.Format(format, args);
            log.Add(nowStr);
            RefugeesGame.Log(format, args);

            if (_onPrinted != null)
                _onPrinted.Invoke(nowStr);
        }
        public static void ASSERT(bool assertion, string str, params object[] args)
        {
            // Throws when assertion is true, after logging the message, so callers pass the
            // failing condition.
            if (assertion)
            {
                LOG(str, args);

                throw new System.Exception(string.Format(str, args));
            }

        }
        public static float GetUsedRAM()
        {
            // Converts bytes to MiB, so 52,428,800 bytes gives 50. The sampling thread also writes
            // _ramUsage as bytes of virtual memory, so the field holds whichever value was written
            // last.
            _ramUsage = (float)UnityEngine.Profiler.GetTotalAllocatedMemory() / 1024f / 1024f;
            return _ramUsage;
        }
        public static float GetCPUUssage()
        {
            return _cpuUsage;
        }

        static void CountPerfomance()
        {
            while (_runPerfomanceCounter)
            {
                _refreshingPerfomance = true;
                // Sleeps before sampling, so the first values appear one period after Init.
                Thread.Sleep(refreshPerfomanceFrequency);
                _refreshCPU();
                _refreshRAM();
                _refreshingPerfomance = false;
            }
        }

        private static void _refreshCPU()
        {
            double totalMs = _unityProcess.TotalProcessorTime.TotalMilliseconds;

            // CPU milliseconds per wall-clock millisecond over the period, so values above 1 mean
            // multiple cores. Here it is stored as the usage itself.
            float usage = (float)((totalMs - _cpuLastMiliseconds) / (double)refreshPerfomanceFrequency);

            // Example: CPU time rising from 1000 ms to 2500 ms over a 2000 ms period stores 0.75.
            // The first sample compares against 0, so it counts all CPU time since the process
            // started.
            _cpuLastMiliseconds = totalMs;

            _cpuUsage = usage;

            if (_cpuUsage < 0)
                _cpuUsage = -_cpuUsage;
        }

        private static void _refreshRAM()
        {
            _ramUsage = (float)_unityProcess.VirtualMemorySize64;
        }

        public static void Terminate()
        {
            // The sampling loop reads the flag and ends after its current sleep.
            _runPerfomanceCounter = false;
        }

        class _rdebuger : MonoBehaviour
        {


            private void OnApplicationQuit()
            {
                RDEBUG.Terminate();
            }
        }


    }
}
