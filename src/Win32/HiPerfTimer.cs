using System;              // Int64
using System.Runtime.InteropServices;             // DllImport
using System.Threading;    // Thread
using System.ComponentModel; // Win32Exception

namespace Win32
{
    /// <summary>
    /// Wall-clock timer on the Windows performance counter; it needs Kernel32.dll.
    /// </summary>
    class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool
          QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool
          QueryPerformanceFrequency(out long lpFrequency);

        private long startTime, stopTime, freq;

        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;
            // Frequency is counts per second. A false return means there is no high-resolution
            // counter.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported 
                throw new Win32Exception();
            }
        }

        // Start the timer
        public void Start()
        {
            // lets do the waiting threads there work
            Thread.Sleep(0);
            QueryPerformanceCounter(out startTime);
        }

        // Stop the timer
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        // Returns the duration of the timer (in seconds)
        public double Duration
        {
            get
            {
                // Counts divided by counts per second; 3,000,000 counts at 10,000,000 Hz is 0.3
                // seconds. Meaningful only after Start and then Stop.
                return (double)(stopTime - startTime) / (double)freq;
            }
        }
    }
}
