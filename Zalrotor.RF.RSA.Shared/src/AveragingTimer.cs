/*
 * Measures the average time of a repeated code section in DEBUG builds: each Start/Stop pair adds
 * to one stopwatch, and after maximumCount stops the mean in milliseconds is printed to debug
 * output, then the count and stopwatch reset.
 */
using System;
using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared
{
    public class AveragingTimer
    {
        private uint maximumCount = 0;
        private uint currentCount = 0;
        private string message = null;
        private Stopwatch stopwatch = new Stopwatch();

        public AveragingTimer()
            : this("average time") { }

        public AveragingTimer(string message)
            : this(100, message)
        { }

        public AveragingTimer(uint maximumCount, string message)
        {
            this.maximumCount = maximumCount;
            this.message = message;
        }

        /// <summary>
        /// The Conditional attribute removes calls to Start and Stop from builds without DEBUG
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        public void Start()
        {
            stopwatch.Start();
        }

        [Conditional("DEBUG")]
        public void Stop()
        {
            stopwatch.Stop();

            currentCount++;

            if (currentCount == maximumCount)
            {
                // Total elapsed time over the batch, rounded to one decimal; for example, 2350 ms
                // over 100 stops prints 23.5.
                double average = Math.Round((double)stopwatch.ElapsedMilliseconds / (double)currentCount, 1);

                Debug.Print(message + " for " + maximumCount + " is " + average + " millisecond");
                Debug.Print("");

                currentCount = 0;
                stopwatch.Reset();
            }
        }
    }
}
